// Stand-in for AutoCAD's editor (Autodesk.AutoCAD.EditorInput): each prompt writes its message and
// reads the answer as one line of standard input. Only what the plug-ins call. Not AutoCAD.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK, Cancel, None, Error }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public bool AllowNone { get; set; }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
    }

    public class PromptAngleOptions : PromptOptions
    {
        public PromptAngleOptions(string message) : base(message) { }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal string RejectMessage = "";
        internal readonly List<Type> AllowedClasses = new List<Type>();
        public PromptEntityOptions(string message) : base(message) { }
        public void SetRejectMessage(string message) { RejectMessage = message; }
        /// <summary>
        /// exactMatch is ignored, so GetEntity accepts any subclass of an added type, whereas
        /// AutoCAD, when exactMatch is true, accepts only objects of that class itself.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) { AllowedClasses.Add(type); }
    }

    public class PromptSelectionOptions : PromptOptions
    {
        public PromptSelectionOptions() : base("\nSelect objects:") { }
    }

    public class PromptOpenFileOptions : PromptOptions
    {
        public PromptOpenFileOptions(string message) : base(message) { }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
    }

    public class PromptSaveFileOptions : PromptOptions
    {
        public PromptSaveFileOptions(string message) : base(message) { }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
    }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    }

    public class PromptDoubleResult : PromptResult { public double Value { get; internal set; } }
    public class PromptIntegerResult : PromptResult { public int Value { get; internal set; } }
    public class PromptPointResult : PromptResult { public Point3d Value { get; internal set; } }
    public class PromptEntityResult : PromptResult { public ObjectId ObjectId { get; internal set; } }
    public class PromptFileNameResult : PromptResult { }
    public class PromptSelectionResult : PromptResult { public SelectionSet Value { get; internal set; } }

    public class SelectionSet
    {
        readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public int Count => ids.Length;
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    /// <summary>Keeps the entities whose DXF name (Start) and registered applications
    /// (ExtendedDataRegAppName) are the filter's.</summary>
    public class SelectionFilter
    {
        readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value; }

        /// <summary>
        /// Only the group codes Start and ExtendedDataRegAppName are tested, and every other code
        /// lets the entity pass. Start is compared as one whole DXF name, ignoring case, with no
        /// wildcards or comma lists. AutoCAD filters by all the codes and patterns in the filter.
        /// </summary>
        internal bool Matches(Entity ent) => values.All(tv =>
            tv.TypeCode == (int)DxfCode.Start ? string.Equals(RXObject.GetClass(ent.GetType()).DxfName, (string)tv.Value, StringComparison.OrdinalIgnoreCase)
            : tv.TypeCode != (int)DxfCode.ExtendedDataRegAppName || ent.GetXDataForApplication((string)tv.Value) != null);
    }

    public class Editor
    {
        readonly Document document;
        internal Editor(Document document) { this.document = document; }

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Out.Write(parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        /// <summary>
        /// Does nothing here, whereas AutoCAD redraws the drawing window.
        /// </summary>
        public void UpdateScreen() { }

        /// <summary>Reads a line of standard input; while waiting, keeps open WinForms windows
        /// responsive, as AutoCAD does.</summary>
        public static string ReadLine()
        {
            TextReader input = Console.In;
            Task<string> line = Task.Run(() => input.ReadLine());
            while (!line.Wait(15))
                if (System.Windows.Forms.Application.OpenForms.Count > 0) System.Windows.Forms.Application.DoEvents();
            return line.Result;
        }

        /// <summary>Writes the prompt and reads answers until read accepts one (it returns null) or
        /// the answer is empty, *Cancel* or the end of input. read returns the message to write
        /// before asking again.</summary>
        static PromptStatus Ask(PromptOptions options, Func<string, string> read)
        {
            while (true)
            {
                Console.Out.Write(options.Message + " ");
                string line = ReadLine()?.Trim();
                if (line == null || line == "*Cancel*")
                {
                    Console.Out.Write("*Cancel*");
                    return PromptStatus.Cancel;
                }
                if (line == "") return PromptStatus.None;
                string error = read(line);
                if (error == null) return PromptStatus.OK;
                Console.Out.Write(error);
            }
        }

        static bool Number(string s, out double value) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        PromptDoubleResult AskDouble(PromptOptions options, double factor)
        {
            double value = 0;
            PromptStatus status = Ask(options, s => Number(s, out value) ? null : "\nRequires numeric value.");
            if (status == PromptStatus.None && options is PromptDoubleOptions o && o.UseDefaultValue)
                return new PromptDoubleResult { Status = PromptStatus.OK, Value = o.DefaultValue };
            return new PromptDoubleResult { Status = status, Value = value * factor };
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options) => AskDouble(options, 1);
        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        /// <summary>
        /// Reads only a typed number, whereas AutoCAD also lets the user give the distance by
        /// picking two points.
        /// </summary>
        public PromptDoubleResult GetDistance(PromptDistanceOptions options) => AskDouble(options, 1);
        /// <summary>The angle is typed in degrees and returned in radians.</summary>
        public PromptDoubleResult GetAngle(PromptAngleOptions options) => AskDouble(options, Math.PI / 180);

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            int value = 0;
            PromptStatus status = Ask(options, s => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? null : "\nRequires an integer value.");
            return new PromptIntegerResult { Status = status, Value = value };
        }

        public PromptResult GetString(PromptStringOptions options) => AskText<PromptResult>(options);

        /// <summary>A point typed as x,y or x,y,z, snapped by the active custom object snap modes.</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            Point3d value = new Point3d();
            PromptStatus status = Ask(options, s =>
            {
                string[] parts = s.Split(',');
                double[] c = new double[3];
                if (parts.Length < 2 || parts.Length > 3 || parts.Where((p, i) => !Number(p.Trim(), out c[i])).Any()) return "\nInvalid point.";
                value = CustomObjectSnapMode.Snap(document.Database, new Point3d(c[0], c[1], c[2]));
                return null;
            });
            return new PromptPointResult { Status = status, Value = value };
        }

        /// <summary>An entity named by its handle.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            ObjectId id = ObjectId.Null;
            PromptStatus status = Ask(options, s =>
            {
                id = Find(s);
                if (id.IsNull || !(id.Open() is Entity)) return "\nNo object found.";
                if (options.AllowedClasses.Count > 0 && !options.AllowedClasses.Exists(t => t.IsInstanceOfType(id.Open()))) return options.RejectMessage;
                return null;
            });
            return new PromptEntityResult { Status = status, ObjectId = status == PromptStatus.OK ? id : ObjectId.Null };
        }

        ObjectId Find(string handle)
        {
            return long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)
                ? document.Database.GetObjectId(false, new Handle(h), 0) : ObjectId.Null;
        }

        /// <summary>A selection typed as handles; those that the filter keeps are selected.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            ObjectId[] ids = new ObjectId[0];
            PromptStatus status = Ask(options, s =>
            {
                ids = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Find).ToArray();
                return ids.Any(id => id.IsNull) ? "\nNo object found." : null;
            });
            return Selected(status, ids, filter);
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            return Selected(PromptStatus.OK, ((BlockTableRecord)document.Database.CurrentSpaceId.Open()).ToArray(), filter);
        }

        static PromptSelectionResult Selected(PromptStatus status, ObjectId[] ids, SelectionFilter filter)
        {
            ObjectId[] kept = ids.Where(id => id.Open() is Entity e && filter.Matches(e)).ToArray();
            if (status == PromptStatus.OK && kept.Length == 0) status = PromptStatus.Error;
            return new PromptSelectionResult { Status = status, Value = status == PromptStatus.OK ? new SelectionSet(kept) : null };
        }

        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options) => AskText<PromptFileNameResult>(options);
        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options) => AskText<PromptFileNameResult>(options);

        static T AskText<T>(PromptOptions options) where T : PromptResult, new()
        {
            string value = null;
            PromptStatus status = Ask(options, s => { value = s; return null; });
            return new T { Status = status, StringResult = value };
        }
    }
}
