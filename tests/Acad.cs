using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Acad;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Both plug-ins loaded by the command line stand-in, as the README's start command does.</summary>
    public class AcadFixture
    {
        public AcadFixture()
        {
            CommandLine.Load("SymeTec.dll");
            CommandLine.Load("Video.dll");
        }
    }

    [CollectionDefinition("acad")]
    public class AcadCollection : ICollectionFixture<AcadFixture> { }

    /// <summary>Runs the command line on typed lines in a new drawing, and builds drawings and files.</summary>
    public static class AcadTest
    {
        public static Database NewDrawing()
        {
            AcApp.DocumentManager.MdiActiveDocument = new Autodesk.AutoCAD.ApplicationServices.Document();
            return AcApp.DocumentManager.MdiActiveDocument.Database;
        }

        /// <summary>Types the lines on the command line of the current drawing; returns what it printed.</summary>
        public static string Type(params string[] lines)
        {
            Answer(() => { CommandLine.Run(); return 0; }, out string output, lines);
            return output;
        }

        /// <summary>Calls prompt with the lines typed as its answers; output is what it printed.</summary>
        public static T Answer<T>(Func<T> prompt, out string output, params string[] lines)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
            Console.SetOut(written);
            try { return prompt(); }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                output = written.ToString();
            }
        }

        public static ObjectId Append(Entity entity, params TypedValue[] xdata)
        {
            Database db = AcApp.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                if (xdata.Length > 0) entity.XData = new ResultBuffer(xdata);
                ObjectId id = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(entity);
                tr.Commit();
                return id;
            }
        }

        public static T Open<T>(ObjectId id) where T : DBObject
        {
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
                return (T)tr.GetObject(id, OpenMode.ForRead);
        }

        public static Polyline Polyline(params double[] xy)
        {
            Polyline pl = new Polyline();
            for (int i = 0; i < xy.Length; i += 2) pl.AddVertexAt(i / 2, new Point2d(xy[i], xy[i + 1]), 0, 0, 0);
            return pl;
        }

        /// <summary>Answers each OpenFileDialog that opens, in turn, as a user does: types the file
        /// name into its box and presses Open.</summary>
        public static Timer AnswerFileDialogs(params string[] files)
        {
            Queue<string> answers = new Queue<string>(files);
            return WhenFormOpens(f => f.GetType().Name == "DialogForm" && answers.Count > 0, dialog =>
            {
                ComboBox name = Controls(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = answers.Dequeue();
                ((Button)dialog.AcceptButton).PerformClick();
            });
        }

        /// <summary>Acts once on each form that opens and fits.</summary>
        public static Timer WhenFormOpens(Func<Form, bool> fits, Action<Form> act)
        {
            HashSet<Form> seen = new HashSet<Form>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !seen.Contains(f) && fits(f)).ToList())
                {
                    seen.Add(form);
                    act(form);
                }
            };
            timer.Start();
            return timer;
        }

        public static IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        /// <summary>Lets the open windows run for a while.</summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        /// <summary>A GPX track of (latitude, longitude, "HH:MM:SS") points, with the video's name in a link.</summary>
        public static string Gpx(string video, params object[] points)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gpx");
            string pts = "";
            for (int i = 0; i < points.Length; i += 3)
                pts += $"<trkpt lat=\"{points[i]}\" lon=\"{points[i + 1]}\"><ele>100</ele><time>2020-05-01T{points[i + 2]}Z</time></trkpt>";
            File.WriteAllText(path, $"<?xml version=\"1.0\"?><gpx><trk><link href=\"C:\\video\\{video}\"/><trkseg>{pts}</trkseg></trk></gpx>");
            return path;
        }

        public static string TempFile(string extension, params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            File.WriteAllLines(path, lines);
            return path;
        }
    }
}
