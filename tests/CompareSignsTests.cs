/*
 * Checks the sign comparison dialog and the video association command against a drawing whose
 * named objects dictionary holds a KAPUSAO dictionary of sections. The constructor gives every
 * test a fresh drawing with an axis, two sections, and carriers and signs tagged with KAPUSAO
 * xdata. CompareSigns leaves its dialog in the static znakDlg, which each test reads back and
 * closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Video;
using Xunit;
using static Tests.AcadTest;

namespace Tests
{
    [Collection("acad")]
    public class CompareSignsTests
    {
        ObjectId axis, carrierA, carrierA2, carrierB, sign1, sign2;

        /// <summary>Sections A1 and B2 in the KAPUSAO dictionary, carriers in both, two signs on an A1 carrier.</summary>
        public CompareSignsTests()
        {
            Database db = NewDrawing();
            axis = Append(Polyline(0, 0, 100, 0));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary kapusao = new DBDictionary();
                ((DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite)).SetAt("KAPUSAO", kapusao);
                // Section A1 holds the axis handle, so a command given the axis finds A1 and its
                // start station 1250.5.
                kapusao.SetAt("A1", Section(1250.5, axis.Handle.ToString()));
                kapusao.SetAt("B2", Section(3000, "FFFF"));
                tr.Commit();
            }
            carrierA = Append(Block(), Kapusao("DEONICA=A1"));
            carrierA2 = Append(Block(), Kapusao("DEONICA=A1"));
            carrierB = Append(Block(), Kapusao("DEONICA=B2"));
            // A sign names its carrier by handle in NOSAC and its code in SIF; the six strings
            // after those are shown one per line when the sign is selected.
            sign1 = Append(Block(), Kapusao("DEONICA=A1", "NOSAC=" + carrierA.Handle, "SIF=II-2", "Stop", "Nosač 1", "levo", "60x60", "2019", "dobro"));
            sign2 = Append(Block(), Kapusao("DEONICA=A1", "NOSAC=" + carrierA.Handle, "SIF=III-6", "Pešački prelaz", "Nosač 1", "levo", "60x60", "2020", "novo"));
            Append(Polyline(0, 5, 10, 5), Kapusao("DEONICA=A1"));
            // comparing is static and outlives a test, so each test starts with it cleared.
            CommandClass.comparing = false;
        }

        /// <summary>
        /// Each section Xrecord holds five values: a tag, the start station, a second tag, a short
        /// and the axis handle.
        /// </summary>
        static Xrecord Section(double start, string handle) => new Xrecord
        {
            Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, "A"), new TypedValue((int)DxfCode.Real, start),
                new TypedValue((int)DxfCode.Text, "B"), new TypedValue((int)DxfCode.Int16, (short)1), new TypedValue((int)DxfCode.Text, handle))
        };

        static BlockReference Block() => new BlockReference(new Point3d(0, 0, 0), ObjectId.Null);

        static TypedValue[] Kapusao(params string[] strings) =>
            new[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, "KAPUSAO") }
            .Concat(strings.Select(s => new TypedValue((int)DxfCode.ExtendedDataAsciiString, s))).ToArray();

        Form2 Compare(string section)
        {
            CommandClass.CompareSigns(section);
            return CommandClass.znakDlg;
        }

        [Fact]
        public void CompareSignsListsTheSectionsSigns()
        {
            Form2 dlg = Compare("A1");
            try
            {
                Assert.Equal($"{dlg.ssOidColl.Count} elemenata VSS naddjeno...", dlg.Text);
                // Subset takes the superset first: every A1 carrier and sign must be among the
                // found ids, which may hold more.
                Assert.Subset(new HashSet<ObjectId>(dlg.ssOidColl), new HashSet<ObjectId> { carrierA, carrierA2, sign1, sign2 });
                Assert.DoesNotContain(carrierB, dlg.ssOidColl);
                // Only the two signs are listed, by their SIF codes; the carriers have no SIF.
                Assert.Equal(new[] { "II-2", "III-6" }, dlg.listView1.Items.Cast<ListViewItem>().Select(i => i.Text));

                dlg.listView1.Items[1].Selected = true;
                Assert.Equal("Pešački prelaz\nNosač 1\nlevo\n60x60\n2020\nnovo", dlg.labelData.Text);

                // While the dialog is open, a second call returns the same form without refilling
                // it with B2's items.
                Form2 second = Compare("B2");
                Assert.Same(dlg, second);
                Assert.Equal(2, dlg.listView1.Items.Count);
            }
            finally { dlg.Close(); }

            NewDrawing();
            // Once the dialog is closed, a drawing without KAPUSAO data still opens one, with a
            // count of zero in its title.
            Form2 none = Compare("A1");
            Assert.Equal("0 elemenata VSS naddjeno...", none.Text);
            none.Close();
        }

        [Fact]
        public void CompareSignsAsksForTheSection()
        {
            string output;
            // With no section given, the command lists the dictionary keys in SelectDesignItem;
            // the timer picks A1 and accepts.
            using (WhenFormOpens(f => f is ACADModule.SelectDesignItem, f =>
            {
                ListBox list = Controls(f).OfType<ListBox>().Single();
                Assert.Equal(new[] { "A1", "B2" }, list.Items.Cast<string>());
                list.SelectedItem = "A1";
                ((Button)f.AcceptButton).PerformClick();
            }))
                output = Type("COMPARESIGNS");
            Assert.DoesNotContain("Exception", output);
            Form2 dlg = CommandClass.znakDlg;
            Assert.Equal(new[] { "II-2", "III-6" }, dlg.listView1.Items.Cast<ListViewItem>().Select(i => i.Text));
            dlg.Close();
            Assert.False(CommandClass.comparing);
        }

        [Fact]
        public void AssocVideoFilesTakesTheSectionsStartStation()
        {
            string[] files = { Gpx("a.mp4", GpsTrackTests.Track), TempFile(".mp4"), Gpx("b.mp4", GpsTrackTests.Track), TempFile(".mp4") };
            using (AnswerFileDialogs(files))
                Assert.DoesNotContain("Exception", Type("ASSOCVIDEOFILES", axis.Handle.ToString()));
            TypedValue[] xdata = Open<Polyline>(axis).GetXDataForApplication("GPS_track").AsArray();
            // The axis gets GPS_track xdata of the four paths, in the order the dialogs asked for
            // them, then 1250.5, the start of section A1.
            Assert.Equal(new object[] { "GPS_track" }.Concat(files).Concat(new object[] { 1250.5 }), xdata.Select(tv => tv.Value));
        }
    }
}
