// Stand-in for AutoCAD's drawing database (Autodesk.AutoCAD.DatabaseServices): one drawing held in
// memory, with handles, transactions, XData, dictionaries and the entities that the plug-ins use,
// and the custom object snap modes. Only what the plug-ins call, written from those callers. Not AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public enum DxfCode
    {
        Operator = -4, Start = 0, Text = 1, Real = 40, Int16 = 70,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataReal = 1040
    }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId
    {
        internal ObjectId(Database db, long handle) { Database = db; Handle = new Handle(handle); }
        public Database Database { get; }
        public Handle Handle { get; }
        public bool IsNull => Database == null;
        public static ObjectId Null => default(ObjectId);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Database == b.Database && a.Handle.Value == b.Handle.Value;
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object obj) => obj is ObjectId id && id == this;
        public override int GetHashCode() => Handle.Value.GetHashCode();
        internal DBObject Open() => Database?.Find(Handle.Value) ?? throw new InvalidOperationException("eNullObjectId");
        public DBObject Open(OpenMode mode) => Open();
    }

    public class ObjectIdCollection : List<ObjectId> { }

    public class DBObjectCollection : List<DBObject> { }

    /// <summary>The drawing: its objects by handle, model space (the current space), the
    /// registered applications table and the named objects dictionary.</summary>
    public class Database
    {
        readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        long nextHandle = 1;

        public Database()
        {
            CurrentSpaceId = Add(new BlockTableRecord());
            RegAppTableId = Add(new RegAppTable());
            NamedObjectsDictionaryId = Add(new DBDictionary());
            TransactionManager = new TransactionManager();
        }

        public ObjectId CurrentSpaceId { get; }
        public ObjectId RegAppTableId { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public TransactionManager TransactionManager { get; }
        internal ObjectId LastEntity { get; set; }

        /// <summary>The object with that handle, or ObjectId.Null where there is none.</summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            return objects.ContainsKey(objHandle.Value) ? new ObjectId(this, objHandle.Value) : ObjectId.Null;
        }

        internal ObjectId Add(DBObject obj)
        {
            if (obj.ObjectId.IsNull)
            {
                obj.ObjectId = new ObjectId(this, nextHandle++);
                objects.Add(obj.ObjectId.Handle.Value, obj);
            }
            return obj.ObjectId;
        }

        internal DBObject Find(long handle) => objects.TryGetValue(handle, out DBObject o) ? o : null;
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    /// <summary>Objects are changed in place, so a transaction only opens them.</summary>
    public class Transaction : IDisposable
    {
        /// <summary>
        /// The mode is ignored, so an object opened ForRead can be changed here, while AutoCAD
        /// throws eNotOpenForWrite for that.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Open();
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.Open();
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        /// <summary>
        /// Changes stay without Commit, unlike AutoCAD, where disposing an uncommitted transaction
        /// aborts it and undoes its changes.
        /// </summary>
        public void Dispose() { }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer : IDisposable
    {
        readonly TypedValue[] values;
        public ResultBuffer(params TypedValue[] values) { this.values = (TypedValue[])values.Clone(); }
        public TypedValue[] AsArray() => (TypedValue[])values.Clone();
        public void Dispose() { }
    }

    public class DBObject : Drawable
    {
        // XData by registered application, each list starting with its 1001 group.
        readonly List<List<TypedValue>> xdata = new List<List<TypedValue>>();

        public ObjectId ObjectId { get; internal set; }
        public Handle Handle => ObjectId.Handle;
        public void UpgradeOpen() { }

        /// <summary>All XData; setting it replaces the data of each application it names.</summary>
        public ResultBuffer XData
        {
            get => xdata.Count == 0 ? null : new ResultBuffer(xdata.SelectMany(a => a).ToArray());
            set
            {
                // The application is not checked for registration, unlike AutoCAD, which throws
                // eRegappIdNotFound for an unregistered name.
                foreach (TypedValue tv in value.AsArray())
                {
                    if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        xdata.RemoveAll(a => AppName(a) == (string)tv.Value);
                        xdata.Add(new List<TypedValue>());
                    }
                    xdata.Last().Add(tv);
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            List<TypedValue> app = xdata.Find(a => string.Equals(AppName(a), applicationName, StringComparison.OrdinalIgnoreCase));
            return app == null ? null : new ResultBuffer(app.ToArray());
        }

        static string AppName(List<TypedValue> app) => (string)app[0].Value;
    }

    public class Entity : DBObject
    {
        public int ColorIndex { get; set; } = 256;
        public virtual Extents3d GeometricExtents => throw new InvalidOperationException("eInvalidExtents");
    }

    /// <summary>A lightweight polyline of straight segments at elevation 0.</summary>
    public class Polyline : Entity
    {
        readonly List<Point2d> vertices = new List<Point2d>();
        public Polyline() { }
        public Polyline(int vertices) { }

        public int NumberOfVertices => vertices.Count;
        /// <summary>
        /// Bulge and widths are dropped, so every segment stays straight, unlike AutoCAD, where a
        /// nonzero bulge makes an arc.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) => vertices.Insert(index, pt);
        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].X, vertices[index].Y, 0);

        public override Extents3d GeometricExtents => new Extents3d(
            new Point3d(vertices.Min(v => v.X), vertices.Min(v => v.Y), 0),
            new Point3d(vertices.Max(v => v.X), vertices.Max(v => v.Y), 0));

        /// <summary>The nearest point; extend lets the first and last segments run on past the ends.</summary>
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            return Nearest(givenPoint, extend).Item1;
        }

        /// <summary>The length along the polyline to the point (its nearest point on the polyline).</summary>
        public double GetDistAtPoint(Point3d point)
        {
            // A point off the polyline is measured at its nearest point, while AutoCAD throws
            // eInvalidInput for a point not on the curve.
            return Nearest(point, false).Item2;
        }

        Tuple<Point3d, double> Nearest(Point3d p, bool extend)
        {
            Tuple<Point3d, double> best = Tuple.Create(GetPoint3dAt(0), 0.0);
            double bestDist = double.MaxValue, along = 0;
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                Point3d a = GetPoint3dAt(i);
                Vector3d seg = a.GetVectorTo(GetPoint3dAt(i + 1));
                double len = seg.Length;
                double t = len == 0 ? 0 : a.GetVectorTo(new Point3d(p.X, p.Y, 0)).DotProduct(seg) / (len * len);
                if (!(extend && i == 0)) t = Math.Max(t, 0);
                if (!(extend && i + 2 == vertices.Count)) t = Math.Min(t, 1);
                Point3d q = a.Add(seg.MultiplyBy(t));
                if (q.DistanceTo(p) < bestDist) { bestDist = q.DistanceTo(p); best = Tuple.Create(q, along + t * len); }
                along += len;
            }
            return best;
        }
    }

    public class Line : Entity
    {
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
    }

    public class Circle : Entity
    {
        public Circle(Point3d center, Vector3d normal, double radius) { }
    }

    public class BlockReference : Entity
    {
        /// <summary>
        /// Position and block are ignored here, unlike AutoCAD, which keeps them.
        /// </summary>
        public BlockReference(Point3d position, ObjectId blockTableRecord) { }
    }

    /// <summary>Model space: the entities in the order they were appended.</summary>
    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        readonly List<ObjectId> entities = new List<ObjectId>();

        /// <summary>Adds the entity and writes its DXF name and handle, so a later prompt can name it.</summary>
        public ObjectId AppendEntity(Entity entity)
        {
            ObjectId id = ObjectId.Database.Add(entity);
            entities.Add(id);
            ObjectId.Database.LastEntity = id;
            // AutoCAD writes nothing when an entity is appended.
            Console.Out.Write("\n{0} {1}", RXObject.GetClass(entity.GetType()).DxfName, id.Handle);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => entities.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RegAppTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class RegAppTable : DBObject
    {
        readonly List<RegAppTableRecord> records = new List<RegAppTableRecord>();
        public bool Has(string name) => records.Exists(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public ObjectId Add(RegAppTableRecord record)
        {
            records.Add(record);
            return ObjectId.Database.Add(record);
        }
    }

    public struct DBDictionaryEntry
    {
        internal DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        readonly SortedDictionary<string, ObjectId> entries = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Throws for a key the dictionary doesn't hold.</summary>
        public ObjectId GetAt(string entryName)
        {
            if (!entries.TryGetValue(entryName, out ObjectId id)) throw new KeyNotFoundException("eKeyNotFound: " + entryName);
            return id;
        }

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            return entries[searchKey] = ObjectId.Database.Add(newValue);
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator() => entries.Select(e => new DBDictionaryEntry(e.Key, e.Value)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    #region Object snaps

    public enum ObjectSnapModes { ModeEnd = 1 }

    public abstract class OsnapOverrule : Overrule
    {
        public virtual void GetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint,
            Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds) { }

        public virtual void GetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint,
            Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds, Matrix3d insertionMat) { }

        public virtual bool IsContentSnappable(Entity entity) => true;
    }

    public class ObjectSnapContext
    {
        public Entity PickedObject { get; internal set; }
    }

    public class ObjectSnapInfo
    {
        public Point3dCollection SnapPoints { get; } = new Point3dCollection();
    }

    public delegate void AddObjectSnapInfo(ObjectSnapContext context, ObjectSnapInfo result);

    /// <summary>A custom snap mode, known by its global name; while it is active, a typed point
    /// snaps to the nearest point that the mode gives for an entity of an applied class.</summary>
    public class CustomObjectSnapMode
    {
        static readonly Dictionary<string, CustomObjectSnapMode> modes = new Dictionary<string, CustomObjectSnapMode>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> active = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<RXClass, AddObjectSnapInfo> infos = new Dictionary<RXClass, AddObjectSnapInfo>();
        readonly Glyph glyph;

        public CustomObjectSnapMode(string globalModeString, string localModeString, string toolTipString, Glyph displayGlyph)
        {
            glyph = displayGlyph;
            modes[globalModeString] = this;
        }

        /// <summary>The glyph's size in pixels.</summary>
        public static int GlyphSize { get; set; } = 5;

        public void ApplyToEntityType(RXClass entityType, AddObjectSnapInfo addObjectSnapInfo) => infos[entityType] = addObjectSnapInfo;

        public static bool IsActive(string modeString) => active.Contains(modeString.TrimStart('_'));
        public static void Activate(string modeString) => active.Add(modeString.TrimStart('_'));
        public static void Deactivate(string modeString) => active.Remove(modeString.TrimStart('_'));

        /// <summary>The nearest snap point of the active modes within the aperture, with its glyph
        /// drawn there, or the point itself where there is none.</summary>
        internal static Point3d Snap(Database db, Point3d typed)
        {
            double aperture = Viewport.Aperture / Viewport.PixelsPerUnit;
            Point3d best = typed;
            Glyph bestGlyph = null;
            foreach (CustomObjectSnapMode mode in modes.Where(m => active.Contains(m.Key)).Select(m => m.Value))
            {
                foreach (ObjectId id in (BlockTableRecord)db.CurrentSpaceId.Open())
                {
                    Entity ent = (Entity)id.Open();
                    foreach (var info in mode.infos.Where(i => i.Key.Type.IsInstanceOfType(ent)))
                    {
                        ObjectSnapInfo result = new ObjectSnapInfo();
                        info.Value(new ObjectSnapContext { PickedObject = ent }, result);
                        foreach (Point3d p in result.SnapPoints.Where(p => p.DistanceTo(typed) <= aperture))
                        {
                            aperture = p.DistanceTo(typed);
                            best = p;
                            bestGlyph = mode.glyph;
                        }
                    }
                }
            }
            if (bestGlyph != null)
            {
                bestGlyph.SetLocation(best);
                bestGlyph.SubViewportDraw(new ViewportDraw());
            }
            return best;
        }
    }
    #endregion
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>Stands for the namespace that AGROS names in a using directive; nothing calls it.</summary>
    public abstract class Filter : DBObject { }
}
