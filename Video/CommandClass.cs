/*
 * Registers AutoCAD commands that tie recorded GPS tracks and video files to polylines in the
 * drawing. They also convert between latitude/longitude, the drawing's metric projection and
 * Gauss-Krüger, and drive a map dialog and a video palette. LoadGPXData is the shared reader: it
 * turns a .gpx, .log or .vbo file into parallel lists of drawing points, [lat, lon, elevation]
 * triples and times in tenths of a second. LOADGPSDATAFILE draws a track and ASSOCVIDEOFILES tags
 * an existing polyline, both storing file paths in GPS_track xdata, which SHOWPATH and the
 * SKIPVIDEO commands read back to reload the track. Static fields carry the map dialog,
 * calibration offsets, palette set and cached Trimble points between commands.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using System.Windows.Forms.Integration;
using System;
using System.Windows.Controls;
using System.Security.Permissions;
using System.Security;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using SymeTec;
using System.Linq;
using ACADModule;
using System.Security.Cryptography;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using PaletteSet = Autodesk.AutoCAD.Windows.PaletteSet;
using DockSides = Autodesk.AutoCAD.Windows.DockSides;

namespace Video
{
    /// <summary>
    /// Every member is static, so all commands share one map form, one palette set, one pair of
    /// calibration offsets and one Trimble cache for as long as the assembly is loaded.
    /// </summary>
    public class CommandClass
    {
        /// <summary>
        /// Point read by FIXXY and SKIPVIDEO1 after a pick in the map dialog; this class only reads
        /// it, and it starts at (0,0).
        /// </summary>
        public static Point2d pointOnMap = new Point2d(0, 0);
        /// <summary>
        /// Path of the GPS file last chosen or last read back from xdata; the import commands store
        /// it in the polyline's xdata, and SHOWPATH and the SKIPVIDEO commands overwrite it with
        /// the path they read.
        /// </summary>
        public static string fName = "";
        /// <summary>
        /// Created once, when the class is first used, and shared by GMAP, SHOWONMAP, SHOWPATH,
        /// FIXXY, SKIPVIDEO1 and TESTFUNC.
        /// </summary>
        public static FormMap mapDlg = new FormMap();
        /// <summary>
        /// Set by GMAP; SHOWONMAP, SHOWPATH and TESTFUNC talk to the map only when it is true, and
        /// nothing in this class clears it.
        /// </summary>
        public static bool mapDlgactive = false;
        public static bool znakWndActive = false;
        /// <summary>
        /// Sign dialog rebuilt by each CompareSigns run that gets past the comparing guard; its
        /// datalist, list view and ssOidColl are filled from the matched supports and signs.
        /// </summary>
        public static Form2 znakDlg;
        /// <summary>
        /// Guard for CompareSigns: it is set at the end of a run, and later calls do nothing while
        /// it stays true.
        /// </summary>
        public static bool comparing = false;
        /// <summary>
        /// Declared dynamic, so the Position setter used by the SKIPVIDEO commands is bound at run
        /// time on whatever object is stored here.
        /// </summary>
        public static dynamic player;
        /// <summary>
        /// Trimble track keyed by time in tenths of a second since midnight, with interpolated
        /// points between readings. It is filled on the first .vbo read and then kept, so later
        /// .vbo reads reuse it without asking for the file again.
        /// </summary>
        public static Dictionary<double, Point3d> trimblLista = new Dictionary<double, Point3d>();
        #region Globalni projekcioni parametri 
        //spljostenost elipsoida Zemlje
        const double invflat = 298.257223563;

        //spljostenost
        const double f = 0.0033528106647474805;

        //treca pomocna velicina
        const double n = 0.0016792203863837047;

        //velika poluosa
        const double a = 6378.137;

        //faktor razmere
        const double k0 = 0.9996;

        //koordinate koje treba dodati na pocetnu X koordinatu
        public static double fixX = 0;

        //koordinate koje treba dodati na pocetnu Y koordinatu
        public static double fixY = 0;

        //broj stepeni geografske duzine svake zone
        const int nstepeni = 6;

        //konstante projekcije

        //radijus krive meridijana
        const double A = 6367.449145823416;

        /// <summary>
        /// Alfa1..Alfa3 weight the terms in 2, 4 and 6 times fii and ksi that LatLongToUTM adds
        /// before scaling by k0*A.
        /// </summary>
        const double Alfa1 = 0.0008377318188192541;

        const double Alfa2 = 7.608496958699166e-07;

        const double Alfa3 = 1.2034877875966648e-09;

        /// <summary>
        /// Beta1..Beta3 are the matching coefficients that UTMToLatLong subtracts to recover fii0
        /// and ksi0.
        /// </summary>
        const double Beta1 = 0.000837732164082144;

        const double Beta2 = 5.906110863719917e-08;

        const double Beta3 = 1.6769911794379752e-10;

        /// <summary>
        /// Delta1..Delta3 turn teta0 into the returned latitude in UTMToLatLong through sine terms
        /// of 2, 4 and 6 times teta0.
        /// </summary>
        const double Delta1 = 0.003356551448628875;

        const double Delta2 = 6.571913193172695e-06;

        const double Delta3 = 1.7677459962075596e-08;
        #endregion
        //geografske koordinate u Gauss-Kruger
        public static double[] LatLongToGK(double lat, double lon)
        {
            // Forwards to AGROS.Konvert with a zero third component; TestLatLongToGK prints items
            // 0 and 1 of the same call as X and Y.
            return AGROS.Konvert(new double[] { lat, lon, 0 });
        }

        //Gauss-Kruger u geografske koordinate
        public static double[] GKToLatLong(double x, double y)
        {
            // Inverse counterpart through AGROS.Invert, again with a zero third component;
            // GK2LATLONG prints items 0 and 1 as latitude and longitude.
            return AGROS.Invert(new double[] { x, y, 0 });
        }

        //pretvara Latitude/Longitude to UTM-WGS84 u metrima
        public static double[] LatLongToUTM(double lat, double lon)
        {
            // Projects in series form: lat becomes sfi, then fii (along the meridian) and ksi
            // (across it) relative to the band meridian L0. The Alfa sums give both outputs in the
            // unit of A, and these are then scaled by 1e3 to metres. The first result comes from
            // ksi plus a fixed 7500, the second from fii plus xi. fixX and fixY are then
            // subtracted from them.
            double N = 0;
            double E = 0;
            double xi = 0;
            // Southern latitudes add 10000, in the unit of A before scaling, to the second
            // (fii-based) result.
            if (lat < 0) xi = 10000;

            //nominalni meridijan
            double L0 = 3 + (Math.Floor(lon / nstepeni)) * nstepeni;

            //pretvaranje u radijane
            lat = (lat * Math.PI) / (180.0);
            // L0 above is the middle of the 6° band holding lon: for lon 20.5, floor(20.5/6) = 3,
            // so L0 = 3 + 18 = 21°. Floor rounds negatives down, so lon -1 gives L0 = -3°.
            lon = (lon * Math.PI) / (180.0);
            L0 = (L0 * Math.PI) / (180.0);

            // sfi is built from atanh(sin(lat)) minus a term scaled by 2*sqrt(n)/(1+n); at lat
            // ±90° sin is ±1 and Atanh returns an infinity.
            double sfi = Math.Sinh(Atanh(Math.Sin(lat)) - 2.0 * (Math.Sqrt(n) / (1.0 + n)) * Atanh(Math.Sin(lat) * 2.0 * (Math.Sqrt(n) / (1.0 + n))));
            // fii and ksi are both 0 for a point on L0 at the equator, so that point yields
            // (7500000 - fixX, 0 - fixY).
            double fii = Math.Atan(sfi / Math.Cos(lon - L0));
            double ksi = Atanh(Math.Sin(lon - L0) / Math.Sqrt(1.0 + sfi * sfi));

            N = 7500.0 + k0 * A * (ksi + Alfa1 * Math.Cos(2.0 * fii) * Math.Sinh(2.0 * ksi) + Alfa2 * Math.Cos(4.0 * fii) * Math.Sinh(4.0 * ksi) + Alfa3 * Math.Cos(6.0 * fii) * Math.Sinh(6.0 * ksi));
            // The series value is in the unit of A; multiplying by 1e3 gives metres, so the 7500
            // offset becomes 7,500,000.
            N *= 1e3;
            E = xi + k0 * A * (fii + Alfa1 * Math.Sin(2.0 * fii) * Math.Cosh(2.0 * ksi) + Alfa2 * Math.Sin(4.0 * fii) * Math.Cosh(4.0 * ksi) + Alfa3 * Math.Sin(6.0 * fii) * Math.Cosh(6.0 * ksi));
            E *= 1e3;

            // The calibration offsets from FIXXY shift the projected point; both are 0 until FIXXY
            // runs.
            N -=fixX;
            E -= fixY;

            return new double[] { N, E };
        }

        /// <summary>
        /// Inverse hyperbolic tangent as 0.5*(ln(1+x) - ln(1-x)). For x = ±1 one log is of 0 and
        /// the result is an infinity; for |x| &gt; 1 a log of a negative number gives NaN.
        /// </summary>
        private static double Atanh(double x)
        {
            return (Math.Log(1.0 + x) - Math.Log(1.0 - x)) / 2.0;
        }

        //pretvara UTM-WGS 84 u Latitude/Longitude
        public static double[] UTMToLatLong(double E, double N)
        {
            //DODATO RADI ISPRAVNOG PRIKAZA KOORDINATA
            E += fixX;
            // Reverses LatLongToUTM: the offsets are added back and metres are scaled to the unit
            // of A. fii and ksi are then corrected by the Beta sums. E pairs with the first
            // forward result and fixX, N with the second and fixY. L0 is fixed at 21°, which is
            // the meridian LatLongToUTM picks only for longitudes from 18 up to 24.
            N += fixY;
            double xi = 0;
            // When N is still negative after the offsets, xi = 10000 is subtracted from it, in the
            // unit of A, before dividing.
            if (N<0) xi = 10000;
            E /= 1e3;
            N /= 1e3;

            double fii = (N - xi) / (k0 * A);
            // ksi removes the 7500 added to the first forward result: E = 7,500,000 m with zero
            // offsets gives ksi = 0.
            double ksi = (E - 7500) / (k0 * A);

            double fii0 = fii - (Beta1 * Math.Sin(2.0 * fii) * Math.Cosh(2.0 * ksi) + Beta2 * Math.Sin(4.0 * fii) * Math.Cosh(4.0 * ksi) + Beta3 * Math.Sin(6.0 * fii) * Math.Cosh(6.0 * ksi));
            double ksi0 = ksi - (Beta1 * Math.Cos(2.0 * fii) * Math.Sinh(2.0 * ksi) + Beta2 * Math.Cos(4.0 * fii) * Math.Sinh(4.0 * ksi) + Beta3 * Math.Cos(6.0 * fii) * Math.Sinh(6.0 * ksi));
            // teta0 is the latitude recovered from fii0 and ksi0; the Delta series below turns it
            // into fi.
            double teta0 = Math.Asin(Math.Sin(fii0) / Math.Cosh(ksi0));

            double fi = teta0 + (Delta1 * Math.Sin(2.0 * teta0) + Delta2 * Math.Sin(4.0 * teta0) + Delta3 * Math.Sin(6.0 * teta0));
            double L0 = 21.0 * Math.PI / 180.0;
            // Longitude is 21° plus the angle across the meridian; at ksi0 = 0 the point lies on
            // 21° exactly.
            double L = L0 + Math.Atan(Math.Sinh(ksi0) / Math.Cos(fii0));

            // Both values are returned in degrees, latitude first.
            return new double[] { fi * 180.0 / Math.PI, L * 180.0 / Math.PI };
        }

        #region Test funkcije:
        /// <summary>
        /// Calibrates the projection against the drawing: after a pick in the map dialog the user
        /// picks the matching drawing point, and fixX/fixY become pointOnMap minus that point. For
        /// example, pointOnMap (7500100, 5000200) and a drawing pick (100, 200) give fixX = 7500000
        /// and fixY = 5000000, which LatLongToUTM then subtracts.
        /// </summary>
        [CommandMethod("FIXXY")]
        public static void ChangeFixCoordinates()
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nOdaberite tačku na mapi za kalibraciju podloge");
            mapDlg.webBrowser1.Focus();
            double[] latlong = mapDlg.GetPointFromMaps();
            PromptPointOptions ppr = new PromptPointOptions("\nPokažite lokaciju tačke odabrane u mapi na crtežu");
            ppr.AllowNone = false;
            // AllowNone = false keeps Enter alone from ending the prompt; Escape gives a non-OK
            // status and returns before the offsets change.
            PromptPointResult pr = Application.DocumentManager.MdiActiveDocument.Editor.GetPoint(ppr);
            if (pr.Status != PromptStatus.OK) return;
            Point3d ptCAD = pr.Value;
            fixX = pointOnMap.X-ptCAD.X;
            fixY = pointOnMap.Y-ptCAD.Y;
        }

        //Test za funkciju LatLongToUTM
        [CommandMethod("LATLONG2UTM")]
        public static void TestLatLongToUTM()
        {
            // Prompts for latitude and longitude in decimal degrees and prints LatLongToUTM of
            // them, with the current fixX/fixY applied, to three decimals.
            PromptDoubleOptions ppr = new PromptDoubleOptions("\nLatitude:");
            PromptDoubleResult pr = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(ppr);
            double lat = pr.Value;
            ppr.Message = "\nLongitude:";
            pr = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(ppr);
            double lon = pr.Value;
            double[] result = LatLongToUTM(lat, lon);
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nX={0:f3}    Y={1:f3}", result[0], result[1]);
        }

        //Test za funkciju LatLongToGK
        [CommandMethod("LATLONG2GK")]
        public static void TestLatLongToGK()
        {
            // Same prompts as LATLONG2UTM, but calls AGROS.Konvert directly rather than through
            // LatLongToGK, and prints items 0 and 1 to three decimals.
            PromptDoubleOptions ppr = new PromptDoubleOptions("\nLatitude:");
            PromptDoubleResult pr = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(ppr);
            double lat = pr.Value;
            ppr.Message = "\nLongitude:";
            pr = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(ppr);
            double lon = pr.Value;
            double[] result = AGROS.Konvert(new double[] { lat, lon, 0 });
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nX={0:f3}    Y={1:f3}", result[0], result[1]);
        }

        //Test za funkciju GKToLatLong
        [CommandMethod("GK2LATLONG")]
        public static void TestGKToLatLong()
        {
            // Reads X then Y and prints AGROS.Invert's items 0 and 1 as latitude and longitude
            // with six decimals.
            PromptDoubleOptions ppr = new PromptDoubleOptions("\nX:");
            PromptDoubleResult pr = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(ppr);
            double x = pr.Value;
            ppr.Message = "\nY:";
            pr = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(ppr);
            double y = pr.Value;
            double[] result = AGROS.Invert(new double[] { x, y, 0 });
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nLat={0:f6}    Long={1:f6}", result[0], result[1]);
        }

        //Test za funkciju UTMToLatLong
        [CommandMethod("UTM2LATLONG")]
        public static void TestUTMToLatLong()
        {
            // Reads X and Y in the order LatLongToUTM returns them, so the pair printed by
            // LATLONG2UTM is the input this command expects; prints the result with nine decimals.
            PromptDoubleOptions ppr = new PromptDoubleOptions("\nX:");
            PromptDoubleResult pr = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(ppr);
            double x = pr.Value;
            ppr.Message = "\nY:";
            pr = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(ppr);
            double y = pr.Value;
            double[] result = UTMToLatLong(x, y);
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nLatitude={0:f9}    Longitude={1:f9}", result[0], result[1]);
        }
        #endregion Test funkcije

        /// <summary>
        /// Asks for an axis polyline and shows it in the palette through UserControl1. A new
        /// palette set replaces _ps only when the current one is hidden. If the palette is already
        /// visible, the selection is read but the palette keeps its old content.
        /// </summary>
        [CommandMethod("VIDEOPATH0")]
        public static void ShowVideo()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            PromptEntityOptions peo = new PromptEntityOptions("\nOdaberite unetu osovinu");
            peo.SetRejectMessage("\nOdabrani entitet mora biti POLILINIJA!\tProbajte ponovo!");
            // Exact matching (true) accepts only lightweight Polyline objects; any other pick
            // shows the reject message and the prompt repeats.
            peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per = doc.Editor.GetEntity(peo);

            if (per.Status != PromptStatus.OK)
                return;

            Polyline acPolyOsa;
            // Read-only open; disposing the transaction without Commit leaves the database
            // unchanged.
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                acPolyOsa = (Polyline)tr.GetObject(per.ObjectId, OpenMode.ForRead);
            }
            if (!_ps.Visible)
            {
                string paletteSetGuid = "";
                _ps = new PaletteSet(paletteSetGuid);
                _ps.Size = new System.Drawing.Size(800, 600);
                string guid = "";
                UserControl1 uc = new UserControl1(acPolyOsa);
                _ps.AddVisual(guid, uc);
                ElementHost elementHost = new ElementHost();
                elementHost.AutoSize = true;
            }
            _ps.Visible = true;
        }

        /// <summary>
        /// Same selection as VIDEOPATH0, but each run opens a new modeless VideoPlayer window for
        /// the polyline instead of using the palette.
        /// </summary>
        [CommandMethod("VIDEOPATH")]
        public static void ShowVideoPlayer()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            PromptEntityOptions peo = new PromptEntityOptions("\nOdaberite unetu osovinu");
            peo.SetRejectMessage("\nOdabrani entitet mora biti POLILINIJA!\tProbajte ponovo!");
            peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per = doc.Editor.GetEntity(peo);

            if (per.Status != PromptStatus.OK)
                return;

            Polyline acPolyOsa;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                acPolyOsa = (Polyline)tr.GetObject(per.ObjectId, OpenMode.ForRead);
            }
            VideoPlayer frm = new VideoPlayer(acPolyOsa);
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(frm);
        }

        /// <summary>
        /// Passes an empty section name, which makes CompareSigns ask for the section in a dialog.
        /// </summary>
        [CommandMethod("COMPARESIGNS")]
        public static void CompareVideoWithExistingSigns()
        {
            CompareSigns("");
        }
        /// <summary>
        /// Collects one section's supports and their signs. It selects block references with
        /// KAPUSAO xdata and keeps those holding DEONICA=&lt;section&gt;. For each match it adds
        /// the support and the signs FilterReport finds for its handle. Signs become rows in
        /// znakDlg, the full id set goes to ssOidColl, and its count goes into the title. It runs
        /// only while comparing is false and sets it at the end.
        /// </summary>
        public static void CompareSigns(string imedeonice)
        {
            if (!comparing)
            {
                if (imedeonice == "")
                {
                    // The section chosen in SelectDesignItem, read from strResult, is the name
                    // matched against the DEONICA items below.
                    SelectDesignItem formDeonica = new SelectDesignItem("KAPUSAO", false);
                    List<string> listaDeonica = ZnakNosac.ListaDeonica();
                    AcadApp.ShowModalDialog(null, formDeonica, false);
                    imedeonice = formDeonica.strResult;
                }

                znakDlg = new Form2();
                // The dialog is shown modeless before it is filled, so rows are added to a window
                // that is already open.
                AcadApp.ShowModelessDialog(null, znakDlg, false);

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using DocumentLock docLock = doc.LockDocument();

                // Filter for INSERT (block reference) entities that carry xdata registered under
                // KAPUSAO; entities with xdata for other apps only are not selected.
                TypedValue[] tvArray = new[] {
                    new TypedValue((int)DxfCode.Operator, "<AND"),
                    new TypedValue((int)DxfCode.Start, "INSERT"),
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName,"KAPUSAO"),
                    new TypedValue((int)DxfCode.Operator, "AND>")};
                SelectionFilter filter = new SelectionFilter(tvArray);
                // SelectAll scans the whole drawing without asking the user to pick.
                PromptSelectionResult ss = doc.Editor.SelectAll(filter);

                // SelectAll returns a null Value when nothing matches; the list is then empty.
                List<ObjectId> selectedObjectIds = ss.Value?.GetObjectIds().ToList() ?? new List<ObjectId>();
                ObjectIdCollection resultObjectIds = new ObjectIdCollection();
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId oid in selectedObjectIds)
                    {
                        Entity tvs = (Entity)tr.GetObject(oid, OpenMode.ForWrite);
                        // The KAPUSAO xdata exists here because the selection filter required it.
                        ResultBuffer valuePairs = tvs.GetXDataForApplication("KAPUSAO");
                        TypedValue[] tvs2 = valuePairs.AsArray();
                        valuePairs.Dispose();
                        int index = 0;
                        foreach (TypedValue tv in tvs2)
                        {
                            if (tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                // Only string items of the form DEONICA=<name> decide a match,
                                // compared whole and case-sensitively: for section A1, DEONICA=A1
                                // matches, while DEONICA=A12 and deonica=A1 do not.
                                if (((string)tv.Value).StartsWith("DEONICA="))
                                {
                                    if (((string)tv.Value).Substring("DEONICA=".Length) == imedeonice)
                                    {
                                        resultObjectIds.Add(oid);
                                        // The support's handle string is passed to
                                        // FilterReport.GetZnakoviForNosac with an empty list; each
                                        // returned id is treated as a sign on that support. A
                                        // support with two matching DEONICA items is added twice.
                                        ObjectIdCollection temp = FilterReport.GetZnakoviForNosac(ACADModule.Util.ObjectIdToHandleString(oid), new List<ObjectId>());
                                        foreach (ObjectId o in temp)
                                        {
                                            resultObjectIds.Add(o);
                                            // The sign's row for the dialog: its KAPUSAO xdata as strings, [3] "SIF=<id>".
                                            List<string> red = ((Entity)tr.GetObject(o, OpenMode.ForRead)).GetXDataForApplication("KAPUSAO").AsArray().Select(x => x.Value.ToString()).ToList();
                                            znakDlg.datalist.Add(red);
                                            // Substring(4) cuts the four-character SIF= prefix, so
                                            // SIF=123 is listed as 123.
                                            znakDlg.listView1.Items.Add(red[3].Substring(4));
                                        }
                                    }
                                }
                            }
                            index++;
                        }
                    }
                    znakDlg.ssOidColl = resultObjectIds;
                    if (resultObjectIds.Count != 0)
                    {
                        ObjectId[] args = new ObjectId[resultObjectIds.Count];
                        resultObjectIds.CopyTo(args, 0);
                    }
                    // Commit ends the transaction in which the supports and signs were opened.
                    tr.Commit();
                }
                // The count includes supports as well as signs: one support with three signs shows
                // 4.
                znakDlg.Text = String.Format("{0} elemenata VSS naddjeno...", znakDlg.ssOidColl.Count);
                comparing = true;
            }
        }

        /// <summary>
        /// Imports a GPS file as a new polyline. It reads the track with LoadGPXData, then asks for
        /// the video file, pre-filled with the name from a GPX link. It then asks for the start
        /// station and draws a polyline through the points in the current space. Its GPS_track
        /// xdata holds the GPS path, video path and station in that order, and SHOWPATH and the
        /// SKIPVIDEO commands read the GPS path as item 1.
        /// </summary>
        [CommandMethod("LOADGPSDATAFILE")]
        public static void LoadGPSDataFile()
        {//Load GPS track from .vbo/.gpx/.log file
            OpenFileDialog ofNosac = new OpenFileDialog();
            ofNosac.Title = "Odabrati fajl sa GPS podacima";
            ofNosac.DefaultExt = "gpx";
            ofNosac.Filter = "VBO file (*.VBO)|*.vbo|GPS exchange format file (*.GPX)|*.gpx|GPS log file (*.LOG)|*.log|All GPS data files (*.*)|*.*";
            DialogResult result = ofNosac.ShowDialog();
            if (result != DialogResult.OK) return;

            //identify file extension
            string typeExt = "";
            // The extension is matched in lower case, so "track.GPX" is read as gpx.
            switch (ofNosac.FileName.Split(".".ToCharArray()).Last().ToLower())
            {
                case "gpx":
                    typeExt = "gpx";
                    break;
                case "log":
                    typeExt = "log";
                    break;
                case "vbo":
                    typeExt = "vbo";
                    break;
                default:
                    break;
            }


            //Read data from file
            fName = ofNosac.FileName;

            //read gps file
            List<Point3d> lista = new List<Point3d>();
            List<double[]> latlongLista = new List<double[]>();
            List<int> secondslist = new List<int>();
            // An extension other than gpx, log or vbo makes LoadGPXData read nothing, so the lists
            // stay empty.
            string fvideo = LoadGPXData(ofNosac.FileName, ref lista, ref latlongLista, ref secondslist);


            //Open file for associated mp4 video stream. Try associated filename first.
            ofNosac = new OpenFileDialog();
            ofNosac.Title = "Odabrati povezani video fajl";
            ofNosac.DefaultExt = "mp4";
            ofNosac.Filter = "MP4 video format file (*.MP4)|*.mp4|MOV video format file (*.MOV)|*.mov|Any video format file (*.*)|*.*";
            // The video name found in a GPX link pre-fills the file box.
            ofNosac.FileName = fvideo;
            result = ofNosac.ShowDialog();
            if (result != DialogResult.OK) return;

            fvideo = ofNosac.FileName;

            //Obtain current db and Application/Document/Editor.
            Autodesk.AutoCAD.ApplicationServices.Document doc =
              Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            #region Get Station offset
            double osaPocetnaStaciaza = 0.0;

            // Enter accepts the default 0; Escape returns before anything is drawn, although fName
            // has already been replaced.
            PromptDoubleOptions peo = new PromptDoubleOptions("\nPočetna stacionaža<0+000.00>")
            {
                DefaultValue = 0,
                UseDefaultValue = true
            };
            PromptDoubleResult per = doc.Editor.GetDouble(peo);
            if (per.Status != PromptStatus.OK)
                return;
            osaPocetnaStaciaza = per.Value;

            #endregion
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Get the current space of the current db
                BlockTableRecord bt =
                    (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);

                // Create a polyline to post in the database
                Polyline acPoly = new Polyline(lista.Count);
                int index = 0;
                foreach (Point3d point in lista)
                {
                    // Convert2d onto the XY plane keeps X and Y and drops Z. Vertex i is track
                    // sample i, and the SKIPVIDEO commands rely on that to turn a vertex into a
                    // time.
                    acPoly.AddVertexAt(index++, point.Convert2d(new Plane(0, 0, 1, 0)), 0, 0, 0);
                }

                // The app name must be registered before xdata under it can be attached; the call
                // runs in its own transaction.
                AddRegAppTableRecord("GPS_track");

                // Item 0 names the app; items 1 to 3 are the GPS path, the video path and the
                // start station.
                TypedValue[] tvs = new TypedValue[] {
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "GPS_track"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, fName),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, fvideo),
                    new TypedValue((int)DxfCode.ExtendedDataReal, osaPocetnaStaciaza)};

                ResultBuffer rb = new ResultBuffer(tvs);
                acPoly.XData = rb;
                rb.Dispose();

                // Add the new object to the block table record and the transaction
                bt.AppendEntity(acPoly);
                // The polyline must be both appended to the space and added to the transaction
                // before Commit for it to persist.
                tr.AddNewlyCreatedDBObject(acPoly, true);

                // Save the new object to the database
                tr.Commit();
            }
        }

        /// <summary>
        /// Returns, in document order, the direct children of parent whose Name equals name
        /// exactly. Deeper descendants are not searched, and a prefixed name such as gpx:trk does
        /// not match trk. The result is an empty list when nothing matches.
        /// </summary>
        static List<XmlNode> BrowseXmlNodes(XmlNode parent, string name)
        {
            List<XmlNode> result = new List<XmlNode>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node.Name == name)
                {
                    result.Add(node);
                }
            }
            return result;
        }
        //Read .gpx,.log and .vbo files
        public static string LoadGPXData(string fname, ref List<Point3d> lista, ref List<double[]> latlongLista, ref List<int> secondslist)
        {
            //identify file extension
            string typeExt = "";
            // Reads one track file, chosen by extension, and appends to the three caller lists. It
            // adds drawing points (projected through LatLongToUTM, or Trimble points for .vbo when
            // times match), [lat, lon, elevation] triples, and times in tenths of a second since
            // midnight. The lists are appended to, not cleared. It returns the video name from a
            // GPX link, else the initial empty value.
            switch (fname.Split(".".ToCharArray()).Last().ToLower())
            {
                case "gpx":
                    typeExt = "gpx";
                    break;
                case "log":
                    typeExt = "log";
                    break;
                case "vbo":
                    typeExt = "vbo";
                    break;
                default:
                    break;
            }

            string videofilename = "";

            //it is .gpx xml file
            if (typeExt == "gpx")
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(fname);

                XmlNode parent1, parent2;
                List<XmlNode> nodeList;

                // Expects gpx > trk > trkseg > trkpt; only the first trk and its first trkseg are
                // read, and a missing level throws at the [0] index.
                parent1 = doc.GetElementsByTagName("gpx")[0];
                parent2 = BrowseXmlNodes(parent1, "trk")[0];

                if (BrowseXmlNodes(parent2, "link").Count > 0)
                    videofilename = BrowseXmlNodes(parent2, "link")[0].Attributes[0].Value.Split("\\".ToCharArray()).Last();

                parent1 = BrowseXmlNodes(parent2, "trkseg")[0];
                nodeList = BrowseXmlNodes(parent1, "trkpt");


                foreach (XmlNode node in nodeList)
                {
                    int timeseconds = 0;
                    double lat = 0;
                    double lon = 0;
                    double elevation = 0;
                    foreach (XmlAttribute att in node.Attributes)
                    {
                        if (att.Name == "lat")
                        {
                            // The file's numbers are written with a dot, so they are parsed in the
                            // invariant culture, whatever the current one.
                            lat = double.Parse(att.Value, System.Globalization.CultureInfo.InvariantCulture);
                            continue;
                        }
                        else if (att.Name == "lon")
                        {
                            lon = double.Parse(att.Value, System.Globalization.CultureInfo.InvariantCulture);
                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    //calculating and saving gk koordinates
                    double[] xy = CommandClass.LatLongToUTM(lat, lon);
                    // Projection is done before the child elements are read because it needs only
                    // lat and lon; a trkpt lacking either attribute uses 0 for it.
                    foreach (XmlNode sublnode in node.ChildNodes)
                    {
                        if (sublnode.Name == "ele")
                        {
                            // Elevation goes only into the lat/long triple; the drawing point
                            // below keeps Z = 0.
                            elevation = double.Parse(sublnode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            continue;
                        }
                        else if (sublnode.Name == "time")
                        {
                            // The time is taken after "T" as HH:MM:SS. Substring(0, 2) drops
                            // fractions and zone suffixes, so 12:34:56.7Z gives 12*3600+34*60+56 =
                            // 45296 seconds, stored as 452960 tenths, as in .log and .vbo files.
                            string hms = sublnode.InnerText.Split("T".ToCharArray())[1];
                            timeseconds = (int.Parse(hms.Split(":".ToCharArray())[0]) * 3600 + int.Parse(hms.Split(":".ToCharArray())[1]) * 60 + int.Parse(hms.Split(":".ToCharArray())[2].Substring(0, 2)));
                            // A trkpt without a time element adds no time, so secondslist can be
                            // shorter than the point lists and its indexes stop lining up with
                            // them.
                            secondslist.Add(timeseconds * 10);
                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    latlongLista.Add(new double[] { lat, lon, elevation });

                    Point3d p = new Point3d(xy[0], xy[1], 0);
                    lista.Add(p);
                }
            }
            //it is .log text file
            else if (typeExt == "log")
            {
                // In a .log file each line is split at commas. Field 2 is the time hhmmss(.ss),
                // and fields 3 and 5 are latitude and longitude in degrees and minutes. Every line
                // must parse, so a header or blank line throws.
                string[] lines = System.IO.File.ReadAllLines(fname);

                List<string> srednji;
                srednji = lines.ToList();

                foreach (string line in srednji)
                {
                    string[] gglinija = line.Split(",".ToCharArray());
                    int timeseconds = 0;
                    double lat = 0;
                    double lon = 0;
                    double elevation = 0;

                    string timepart = gglinija[2];
                    timepart = timepart.Split(".".ToCharArray())[0];
                    // Hours are the digits before the last four: 123456 gives 12*3600 + 34*60 + 56
                    // = 45296 s, stored below as 452960 tenths.
                    timeseconds = int.Parse(timepart.Substring(0, timepart.Length - 4)) * 3600 + int.Parse(timepart.Substring(timepart.Length - 4, 2)) * 60 + int.Parse(timepart.Substring(timepart.Length - 2, 2));
                    secondslist.Add(timeseconds * 10);
                    string lattext = gglinija[3];
                    lat = double.Parse(lattext, System.Globalization.CultureInfo.InvariantCulture) / 100;
                    // Degrees-and-minutes to degrees: 4512.3456 / 100 = 45.123456, then 45 +
                    // 0.123456/0.6 = 45.20576, which is 45° plus 12.3456 minutes.
                    lat = Math.Floor(lat) + (lat - Math.Floor(lat)) / 0.6;
                    string lontext = gglinija[5];
                    lon = double.Parse(lontext, System.Globalization.CultureInfo.InvariantCulture) / 100;
                    lon = Math.Floor(lon) + (lon - Math.Floor(lon)) / 0.6;
                    //convert to GK meters
                    double[] xy = CommandClass.LatLongToUTM(lat, lon);

                    latlongLista.Add(new double[] { lat, lon, elevation });

                    // Unlike .gpx, Z here carries the elevation, which in this branch is always 0.
                    Point3d p = new Point3d(xy[0], xy[1], elevation);
                    lista.Add(p);
                }
            }

            //it is .vbo text file
            else if (typeExt == "vbo")
            {
                // In a .vbo file the records after the [data] line are space-separated; a file
                // with no [data] line drives j past the end and throws.
                string[] lines = System.IO.File.ReadAllLines(fname);

                List<string> srednji;
                srednji = lines.ToList();

                int j = 0;
                while (srednji[j] != "[data]")
                {
                    j++;
                }
                // j now indexes the first data line; RemoveRange below drops the header and the
                // [data] line itself.
                j++;

                //Get the imported Trimble datapoints to datapoint interpolate
                if (trimblLista.Count == 0)
                {
                    OpenFileDialog ofNosac = new OpenFileDialog();
                    ofNosac.Title = "Odabrati fajl sa Trimble podacima";
                    ofNosac.DefaultExt = "csv";
                    ofNosac.Filter = "TXT data files (*.txt)|*.txt";
                    DialogResult result = ofNosac.ShowDialog();
                    // The dialog is reopened until a file is confirmed, so this step cannot be
                    // cancelled.
                    while (result != DialogResult.OK) { result = ofNosac.ShowDialog(); }

                    string[] lines0 = System.IO.File.ReadAllLines(ofNosac.FileName);

                    Point3d pprev = new Point3d();
                    double tprev = 0;
                    int jj = 0;

                    // The Trimble file is tab-separated with one header row. Field 2 holds a date
                    // and a time separated by a space. Fields 3 and 4 are X and Y, used as points
                    // with no projection or offsets.
                    foreach (string line in lines0.Skip(1))
                    {
                        string[] ar = line.Split("\t".ToCharArray());
                        Point3d p = new Point3d(double.Parse(ar[3], System.Globalization.CultureInfo.InvariantCulture), double.Parse(ar[4], System.Globalization.CultureInfo.InvariantCulture), 0);
                        string timeStr = ar[2];
                        string h = timeStr.Split(" ".ToCharArray())[1].Split(":".ToCharArray())[0];
                        string m = timeStr.Split(" ".ToCharArray())[1].Split(":".ToCharArray())[1];
                        string s = timeStr.Split(" ".ToCharArray())[1].Split(":".ToCharArray())[2];
                        double t = ((int.Parse(h) * 3600) + (int.Parse(m) * 60) + int.Parse(s)) * 10;//dodeljuje vreme u desetinkama sekundi

                        //dodaj između dve tačke interpolirane u desetinkama sekunde
                        if (jj != 0)//prolazi kroz smesta sve sem početne tačke
                        {
                            // Between two readings nine points are inserted at tenths of the step,
                            // with times tprev+1 to tprev+9. Readings at 452960 (0,0) and 452970
                            // (10,0) add 452961 at (1,0) through 452969 at (9,0). Dictionary.Add
                            // throws when a time repeats, for example with two rows in the same
                            // second.
                            Vector3d vec = pprev.GetVectorTo(p).MultiplyBy(0.1);
                            for (int i = 1; i < 10; i++)
                            {
                                Point3d newP = pprev.Add(vec.MultiplyBy(i));
                                double tNew = tprev + i;
                                trimblLista.Add(tNew, newP);
                            }
                        }
                        trimblLista.Add(t, p);

                        jj++;
                        pprev = p;
                        tprev = t;
                    }
                }

                srednji.RemoveRange(0, j);
                foreach (string line in srednji)
                {
                    // Fields used: 1 is the time hhmmss.ss, 2 is latitude in minutes, and 3 is
                    // longitude in minutes with its sign flipped; elevation stays 0.
                    string[] gglinija = line.Split(" ".ToCharArray());
                    int timeseconds = 0;
                    double lat = 0;
                    double lon = 0;
                    double elevation = 0;
                    //------------------------ time read
                    string timepart = gglinija[1];
                    timepart = timepart.Split(".".ToCharArray())[0];
                    // 123456.78 gives 45296 s, and its 78 hundredths count as 7 tenths, so the key
                    // below is 452967. A time without a fractional part throws at the [1] index.
                    timeseconds = int.Parse(timepart.Substring(0, timepart.Length - 4)) * 3600 + int.Parse(timepart.Substring(timepart.Length - 4, 2)) * 60 + int.Parse(timepart.Substring(timepart.Length - 2, 2));
                    // The two fractional digits of the time field are hundredths; divided by 10 in
                    // integer arithmetic they give the tenths added to the count.
                    int time10seconds = int.Parse(gglinija[1].Split(".".ToCharArray())[1]);
                    //time to seconds
                    secondslist.Add(timeseconds * 10 + time10seconds / 10);//10 * seconds
                    //------------------------ lat read
                    string lattext = gglinija[2];
                    // Minutes to degrees: 2712 / 60 = 45.2; longitude -1230 / -60 gives 20.5.
                    lat = double.Parse(lattext, System.Globalization.CultureInfo.InvariantCulture) / 60;
                    //------------------------ lon read
                    string lontext = gglinija[3];
                    lon = double.Parse(lontext, System.Globalization.CultureInfo.InvariantCulture) / (-60);
                    double[] xy = CommandClass.LatLongToUTM(lat, lon);

                    latlongLista.Add(new double[] { lat, lon, elevation });

                    Point3d p = new Point3d(xy[0], xy[1], elevation);
                    //p is read xy-coordinates as point. Now it is modified for subportion based on Trimble track
                    Point3d pnew;
                    // The key is the same tenth-of-a-second count used for the Trimble times, so a
                    // sample at 452967 takes the Trimble point stored for that tenth in place of
                    // the projected point; otherwise the projected point is kept.
                    bool foundit = trimblLista.TryGetValue(timeseconds * 10 + time10seconds / 10, out pnew);
                    if (foundit)//is time10second in Trimble list of 10-second points
                    {
                        p = pnew;
                        lista.Add(p);
                    }
                    else
                    {
                        lista.Add(p);
                    }
                }
            }

            // Only the .gpx branch can set the video name.
            return videofilename;
        }

        /// <summary>
        /// Shows the shared map form modeless and marks it active; the flag stays true afterwards
        /// whatever happens to the form.
        /// </summary>
        [CommandMethod("GMAP")]
        public static void ShowBrowser()
        {
            AcadApp.ShowModelessDialog(mapDlg);
            mapDlgactive = true;
        }

        /// <summary>
        /// Converts a picked drawing point back to latitude/longitude through UTMToLatLong, so
        /// fixX/fixY are added back. If GMAP has run, it marks the point on the map, labelled with
        /// its drawing X and Y to two decimals.
        /// </summary>
        [CommandMethod("SHOWONMAP")]
        public static void ShowOnMap()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            PromptPointOptions peo = new PromptPointOptions("\nOdaberi tacku za prikaz na mapi!");
            PromptPointResult per = doc.Editor.GetPoint(peo);

            Point3d p = per.Value;
            double[] ddmm = CommandClass.UTMToLatLong(p.X, p.Y);
            if (mapDlgactive) mapDlg.ShowPoint(ddmm[0], ddmm[1], String.Format("UTM koordinate:\nX:{0:f2}  Y:{1:f2}", p.X, p.Y));
        }

        /// <summary>
        /// Reloads the track file named in a polyline's GPS_track xdata, then hands the [lat, lon,
        /// elevation] list to the map through the static FormMap.putanja before calling ShowPath.
        /// </summary>
        [CommandMethod("SHOWPATH")]
        public static void ShowPutanja()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            PromptEntityOptions peo = new PromptEntityOptions("\nOdaberite unetu osovinu");
            peo.SetRejectMessage("\nOdabrani entitet mora biti POLILINIJA!\tProbajte ponovo!");
            peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per = doc.Editor.GetEntity(peo);

            if (per.Status != PromptStatus.OK) return;

            Polyline acPolyOsa;

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                acPolyOsa = (Polyline)tr.GetObject(per.ObjectId, OpenMode.ForRead);
                // The GPS path is item 1 of the polyline's GPS_track xdata, written by
                // LOADGPSDATAFILE or ASSOCVIDEOFILES; a polyline without it has no track to show.
                ResultBuffer gps = acPolyOsa.GetXDataForApplication("GPS_track");
                if (gps == null) return;
                fName = gps.AsArray()[1].Value.ToString();
            }

            //get GPS у/gр coordinates as double[]
            List<Point3d> osovina = new List<Point3d>();
            List<double[]> latlongOsovina = new List<double[]>();
            List<int> secondslist = new List<int>();
            // The track is loaded after the transaction ends; only the path read from xdata is
            // needed from it.
            LoadGPXData(fName, ref osovina, ref latlongOsovina, ref secondslist);
            FormMap.putanja = latlongOsovina;
            if (mapDlgactive) mapDlg.ShowPath();
        }

        /// <summary>
        /// Seeks the video to a picked point on a track polyline. The file named in the polyline's
        /// xdata is reloaded and the point is projected onto the polyline. The first vertex at or
        /// beyond that distance gives dtime, its time minus the first time, in tenths. This assumes
        /// vertex i came from sample i of the same file, as LOADGPSDATAFILE draws it.
        /// </summary>
        [CommandMethod("SKIPVIDEO")]
        public static void SkipVideoStreamToTime()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            //get GPS у/gр coordinates as double[]
            List<Point3d> osovina = new List<Point3d>();
            List<double[]> latlongOsovina = new List<double[]>();
            List<int> secondslist = new List<int>();

            //Get the point (x,y) on axis
            PromptPointOptions peo = new PromptPointOptions("\nOdaberi tacku za prikaz na filmu!");
            PromptPointResult per = doc.Editor.GetPoint(peo);
            if (per.Status != PromptStatus.OK) return;
            Point3d p = per.Value;

            //get page and set on panel
            PromptEntityOptions p_peo = new PromptEntityOptions("\nOdaberite unetu osovinu");
            p_peo.SetRejectMessage("\nOdabrani entitet mora biti POLILINIJA!\tProbajte ponovo!");
            p_peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult p_per = doc.Editor.GetEntity(p_peo);
            if (p_per.Status != PromptStatus.OK) return;

            int dtime = 0;
            Polyline p_acPolyOsa;

            using (Transaction p_tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord p_acBlkTbl = (BlockTableRecord)p_tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForRead);

                // Input the Polyline's Geometry data
                Polyline poly = (Polyline)p_tr.GetObject(p_per.ObjectId, OpenMode.ForRead);
                // The track is read from the picked axis' GPS_track xdata; an axis without it
                // has no video to skip.
                ResultBuffer gps = poly.GetXDataForApplication("GPS_track");
                if (gps == null) return;
                fName = gps.AsArray()[1].Value.ToString();
                LoadGPXData(fName, ref osovina, ref latlongOsovina, ref secondslist);
                int opeltimesecond = secondslist[0];
                // extend = true lets the closest point lie on the extension of the polyline's end
                // segments.
                Point3d ppoint = poly.GetClosestPointTo(p, true);

                double distInPoint = poly.GetDistAtPoint(ppoint);
                // With times 452960, 452970, 452980 and a point between vertices 1 and 2, vertex 2
                // is the first hit, giving dtime = 20 and a start at 2.0 s. Setting i to the last
                // index ends the loop after the first hit; with no hit dtime stays 0.
                for (int i = 0; i < poly.NumberOfVertices; i++)
                {
                    Point3d pNum1 = poly.GetPoint3dAt(i);
                    if (poly.GetDistAtPoint(pNum1) >= distInPoint)
                    {
                        dtime = secondslist[i] - opeltimesecond;
                        i = poly.NumberOfVertices - 1;
                    }
                }
                p_acPolyOsa = poly;
            }


            // A hidden palette is replaced by a new one built for this polyline, and its own
            // player is seeked; a visible one keeps its content, and the shared player field is
            // seeked instead.
            if (!_ps.Visible)
            {
                string paletteSetGuid = "";
                _ps = new PaletteSet(paletteSetGuid);
                _ps.Size = new System.Drawing.Size(800, 600);
                _ps.DockEnabled = DockSides.None;

                string guid = "";
                UserControl1 ucp = new UserControl1(p_acPolyOsa);
                _ps.AddVisual(guid, ucp);
                ElementHost elementHost = new ElementHost();
                elementHost.AutoSize = true;
                elementHost.Dock = DockStyle.None;


                // The offset is in tenths of a second, as the track times are.
                ucp.plejer.Position = TimeSpan.FromSeconds(dtime / 10.0);
            }
            else
            {
                player.Position = TimeSpan.FromSeconds(dtime / 10.0);
            }
            _ps.Visible = true;
        }

        /// <summary>
        /// Same seek as SKIPVIDEO, but the target is pointOnMap as it stands after a pick in the
        /// map dialog, in place of a drawing pick.
        /// </summary>
        [CommandMethod("SKIPVIDEO1")]
        public static void SkipVideoStreamToTimeGMap()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            //get GPS у/gр coordinates as double[]
            List<Point3d> osovina = new List<Point3d>();
            List<double[]> latlongOsovina = new List<double[]>();
            List<int> secondslist = new List<int>();

            //Skipping too using selection pages from GMap
            doc.Editor.WriteMessage("\nOdaberite lokaciju na mapi");
            mapDlg.GetPointFromMaps();

            //get page and set on panel
            PromptEntityOptions p_peo = new PromptEntityOptions("\nOdaberite unetu osovinu");
            p_peo.SetRejectMessage("\nOdabrani entitet mora biti POLILINIJA!\tProbajte ponovo!");
            p_peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult p_per = doc.Editor.GetEntity(p_peo);
            if (p_per.Status != PromptStatus.OK) return;

            int dtime = 0;
            Polyline p_acPolyOsa;

            using (Transaction p_tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord p_acBlkTbl = (BlockTableRecord)p_tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForRead);

                // Input the Polyline's Geometry data
                Polyline poly = (Polyline)p_tr.GetObject(p_per.ObjectId, OpenMode.ForRead);
                ResultBuffer gps = poly.GetXDataForApplication("GPS_track");
                if (gps == null) return;
                fName = gps.AsArray()[1].Value.ToString();
                LoadGPXData(fName, ref osovina, ref latlongOsovina, ref secondslist);
                int opeltimesecond = secondslist[0];
                // The Plane/Point2d constructor places pointOnMap on the world XY plane at Z = 0.
                Point3d ppoint = poly.GetClosestPointTo(new Point3d(new Plane(0, 0, 1, 0), pointOnMap), true);

                double distInPoint = poly.GetDistAtPoint(ppoint);
                for (int i = 0; i < poly.NumberOfVertices; i++)
                {
                    Point3d pNum1 = poly.GetPoint3dAt(i);
                    if (poly.GetDistAtPoint(pNum1) >= distInPoint)
                    {
                        dtime = secondslist[i] - opeltimesecond;
                        i = poly.NumberOfVertices - 1;
                    }
                }
                p_acPolyOsa = poly;
            }


            if (!_ps.Visible)
            {
                string paletteSetGuid = "";
                _ps = new PaletteSet(paletteSetGuid);
                _ps.Size = new System.Drawing.Size(800, 600);
                _ps.DockEnabled = DockSides.None;
                string guid = "";
                UserControl1 ucp = new UserControl1(p_acPolyOsa);
                _ps.AddVisual(guid, ucp);
                ElementHost elementHost = new ElementHost();
                elementHost.AutoSize = true;
                elementHost.Dock = DockStyle.None;
                ucp.plejer.Position = TimeSpan.FromSeconds(dtime / 10.0);
            }
            else
            {
                player.Position = TimeSpan.FromSeconds(dtime / 10.0);
            }
            _ps.Visible = true;
        }

        /// <summary>
        /// Attaches two recordings to an existing axis polyline: a GPS file and video for the
        /// stationing direction and a second pair for the reverse. A cancel in any of the four
        /// dialogs leaves the drawing untouched. The start station comes from the KAPUSAO section
        /// records. All five values go into GPS_track xdata with the forward GPS path first, so
        /// SHOWPATH and the SKIPVIDEO commands read that file.
        /// </summary>
        [CommandMethod("ASSOCVIDEOFILES")]
        public static void AssocVideoStreams()
        {
            //select polyline
            //Select start and end GPS data file
            //Select mp4 video stream for start
            //Select mp4 video stream for end
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            PromptEntityOptions peo = new PromptEntityOptions("\nOdabrati poliliniju osovine");
            peo.SetRejectMessage("\nOdabrani entitet mora biti POLILINIJA!");
            peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per = doc.Editor.GetEntity(peo);
            if (per.Status != PromptStatus.OK) return;

            ObjectId plyId = per.ObjectId;

            //Select file for start of polyline
            OpenFileDialog ofNosac = new OpenFileDialog();
            ofNosac.Title = "Odabrati fajl sa GPS podacima za smer stacionaže";
            ofNosac.DefaultExt = "gpx";
            ofNosac.Filter = "VBOX track format file (*.VBO)|*.vbo|GPS exchange format file (*.GPX)|*.gpx|GPS log file (*.LOG)|*.log|All GPS data files (*.*)|*.*";
            DialogResult result = ofNosac.ShowDialog();
            if (result != DialogResult.OK) return;

            fName = ofNosac.FileName;

            //Select Video file for start of polyline
            ofNosac = new OpenFileDialog();
            ofNosac.Title = "Odabrati povezani video fajl za smer stacionaže";
            ofNosac.DefaultExt = "mp4";
            ofNosac.Filter = "MP4 video format file (*.MP4)|*.mp4|MOV video format file (*.MOV)|*.mov|Any video format file (*.*)|*.*";
            result = ofNosac.ShowDialog();
            if (result != DialogResult.OK) return;

            string fvideo = ofNosac.FileName;

            //Select file for end of polyline
            ofNosac = new OpenFileDialog();
            ofNosac.Title = "Odabrati fajl sa GPS podacima za smer unazad";
            ofNosac.DefaultExt = "gpx";
            ofNosac.Filter = "VBOX track format file (*.VBO)|*.vbo|GPS exchange format file (*.GPX)|*.gpx|GPS log file (*.LOG)|*.log|All GPS data files (*.*)|*.*";
            result = ofNosac.ShowDialog();
            if (result != DialogResult.OK) return;

            string fName2 = ofNosac.FileName;

            //Select Video file for end of polyline
            ofNosac = new OpenFileDialog();
            ofNosac.Title = "Odabrati povezani video fajl za smer unazad";
            ofNosac.DefaultExt = "mp4";
            ofNosac.Filter = "MP4 video format file (*.MP4)|*.mp4|MOV video format file (*.MOV)|*.mov|Any video format file (*.*)|*.*";
            result = ofNosac.ShowDialog();
            if (result != DialogResult.OK) return;

            string fvideo2 = ofNosac.FileName;

            //start station
            double osaPocetnaStaciaza = 0;
            //find the start station of the selected polyline

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Opened for write because its xdata is replaced below.
                Polyline acPoly = tr.GetObject(plyId, OpenMode.ForWrite) as Polyline;
                //select KAPU from list
                DBDictionary nod1 = tr.GetObject(doc.Database.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                // GetAt throws when the named objects dictionary has no KAPUSAO entry, and again
                // below when a listed section has no record.
                DBDictionary nod2 = tr.GetObject(nod1.GetAt("KAPUSAO"), OpenMode.ForRead) as DBDictionary;
                List<string> listaDeonica = ZnakNosac.ListaDeonica();
                foreach (string naziv in listaDeonica)
                {
                    Xrecord dataXrec = tr.GetObject(nod2.GetAt(naziv), OpenMode.ForRead) as Xrecord;
                    ResultBuffer rb = dataXrec.Data;
                    TypedValue[] tValues = rb.AsArray();
                    rb.Dispose();
                    // Each section record holds the start station at item 1 and the axis handle as
                    // hex text at item 4 (1A2F = 6703). The record whose handle resolves to the
                    // picked polyline supplies the station. With no match it stays 0, and with
                    // several matches the last one wins.
                    double startStac = Convert.ToDouble(tValues[1].Value);
                    short direction = Convert.ToInt16(tValues[3].Value);
                    long handleValue = Convert.ToInt64((string)tValues[4].Value, 16);
                    Handle handle = new Handle(handleValue);
                    ObjectId poID = doc.Database.GetObjectId(true, handle, 0);
                    if (poID == plyId)
                    {
                        osaPocetnaStaciaza = startStac;
                    }
                }

                AddRegAppTableRecord("GPS_track");

                TypedValue[] tvs = new TypedValue[] {  
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName,"GPS_track"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, fName),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, fvideo),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, fName2),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, fvideo2),
                    new TypedValue((int)DxfCode.ExtendedDataReal,osaPocetnaStaciaza)};

                ResultBuffer rb2 = new ResultBuffer(tvs);
                // Setting XData with a GPS_track buffer replaces the polyline's earlier GPS_track
                // data, such as the three-item form from LOADGPSDATAFILE.
                acPoly.XData = rb2;

                rb2.Dispose();
                tr.Commit();
            }
        }

        //TEST STUFF
        [CommandMethod("TESTFUNC")]
        public static void TestFunction()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // Calls the map's test hook only when GMAP has run.
            if (mapDlgactive) mapDlg.TestJSFunc();
        }

        /// <summary>
        /// Регистрация спец. названия в AutoCAD
        /// </summary>
        public static void AddRegAppTableRecord(string regAppName)
        {
            // Ensures regAppName exists in the RegAppTable. The table is opened for read and
            // upgraded for write only when the name is missing, so repeated calls with one name
            // add nothing. It starts and commits its own transaction, and must run before xdata
            // under that name is attached.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            Transaction tr = doc.TransactionManager.StartTransaction();
            using (tr)
            {
                //Create application ID
                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead, false);
                if (!rat.Has(regAppName))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord rar = new RegAppTableRecord();
                    rar.Name = regAppName;
                    rat.Add(rar);
                    tr.AddNewlyCreatedDBObject(rar, true);
                }
                tr.Commit();
            }
        }


        /// <summary>
        /// Created when the class loads; VIDEOPATH0 and both SKIPVIDEO commands test Visible and
        /// replace it with a new set whenever it is not visible.
        /// </summary>
        public static PaletteSet _ps = new PaletteSet("");
    }
}
