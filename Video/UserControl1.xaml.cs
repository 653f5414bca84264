/*
 * Plays a road video in a WPF MediaElement next to a drawing axis polyline and, on each timer
 * tick, maps the video position to a GPS track point. The axis's GPS_track XData names the track
 * and the video and gives the start chainage, and the track's points and times go into static
 * lists shared by all instances. Each tick shows the elapsed time and the matched point's chainage
 * along the axis. When the toggle buttons switch them on, it also marks the point with a transient
 * circle in the drawing or moves a car on the map dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Xml.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.GraphicsInterface;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace Video
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    [ComVisible(true)]
    public partial class UserControl1 : UserControl
    {
        public static Uri source;
        /// <summary>
        /// Shared pause flag, toggled both by a click on the video and by the play button, so the
        /// two stay in step.
        /// </summary>
        public static bool pause = false;
        static List<Point3d> ptlist = new List<Point3d>();
        static List<double[]> llLista = new List<double[]>();

        static List<int> timeLista = new List<int>();
        public static double start = 0;
        public static Polyline osovina;
        public static string name = "";
        public static bool showOnMap = false;
        public static bool showOnSit = false;
        /// <summary>
        /// Last track point matched by a tick, used for the transient circle and the map position.
        /// </summary>
        public static Point3d point;
        System.Windows.Forms.Timer timer;

        public UserControl1(Polyline plosovina)
        {
            InitializeComponent();
            osovina = plosovina;
            // Items 1, 2 and 3 of the GPS_track XData hold the track file name, the video path and
            // the start chainage; the axis must carry this XData or the constructor throws.
            name = osovina.GetXDataForApplication("GPS_track").AsArray()[1].Value.ToString();
            source = new Uri(osovina.GetXDataForApplication("GPS_track").AsArray()[2].Value.ToString());
            start = Convert.ToDouble(osovina.GetXDataForApplication("GPS_track").AsArray()[3].Value);
            // Fills the static point, coordinate-pair and time lists that every tick reads.
            CommandClass.LoadGPXData(name, ref ptlist, ref llLista, ref timeLista);
            plejer.Source = source;
            stacionaze.Text = realtostat(start, 0);
            // The timer is started with no interval set, so it ticks at the WinForms default; it
            // stops while the control is unloaded and starts again when it is loaded.
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(tajmer_Tick);
            timer.Start();
            Unloaded += (s, e) => timer.Stop();
            Loaded += (s, e) => timer.Start();
            // Hands this player to CommandClass so that code outside the control can reach it.
            CommandClass.player = plejer;


        }

        /// <summary>
        /// Formats a distance as kilometres+metres. Example: 12345.6 with numdec 0 gives "12+346",
        /// with numdec 1 gives "12+345.6"; metres are padded to three digits. The station is
        /// rounded to numdec first, so 1999.9996 with numdec 0 gives "2+000".
        /// </summary>
        public static string realtostat(double station, int numdec)
        {
            station = Math.Round(station, numdec, MidpointRounding.AwayFromZero);
            string frmt = "";
            for (int i = 0; i < numdec; i++)
                frmt += "0";
            frmt = "{0:000." + frmt + "}";
            string stat = string.Format("{0}", Math.Floor(station / 1000)) +
                          "+" +
                          string.Format(frmt, station % 1000);
            return stat;
        }

        private void tajmer_Tick(Object sender, EventArgs e)
        {
            var atime = plejer.Position;
            // The width-2 fields pad with spaces, which are then turned into zeros: 1 h 5 min 9 s
            // shows as 01:05:09.
            tajmer.Text = string.Format("{0,2:f0}:{1,2:f0}:{2,2:f0}", atime.Hours, atime.Minutes, atime.Seconds).Replace(" ", "0");
            int sekunde = atime.Hours * 3600 + atime.Minutes * 60 + atime.Seconds;
            // Reads the first track time, so the loaded track must hold at least one time.
            int startSeconds = timeLista[0];
            // Takes the first track time whose offset from the track start is not before the video
            // second; track times are in tenths of a second. Ticks past the last track time find
            // none and leave the display unchanged.
            var qr = from time in timeLista where sekunde * 10 <= time - startSeconds select time;
            if (qr.Count() == 0) return;
            // IndexOf finds the first entry with that time, and that position is then used as the
            // index into ptlist.
            int indeks = timeLista.IndexOf(qr.First());

            // The chainage is the distance along the axis to the matched point plus the start
            // chainage, rounded to whole metres; for example, 250.4 m along the axis with a start
            // of 1000 shows 1+250.
            stacionaze.Text = realtostat(osovina.GetDistAtPoint(ptlist[indeks]) + start, 0);
            point = ptlist[indeks];
            /*
             * prikaz na situaciji
             */
            if (showOnSit)
            {
                // Removes the previous tick's circle and starts a fresh collection, so only the
                // current position stays marked.
                AppExtension.ClearTransientGraphics();
                AppExtension._transientgraphics = new DBObjectCollection();
                TransientManager tm = TransientManager.CurrentTransientManager;
                // A radius-10 circle at the matched point, kept in the collection so that the next
                // tick or the toggle button can clear it.
                Circle c = new Circle(point, Vector3d.ZAxis, 10);
                c.ColorIndex = 20;
                AppExtension._transientgraphics.Add(c);

                tm.AddTransient(c, TransientDrawingMode.Highlight, 128, new IntegerCollection());
                // Forces a redraw so the transient circle shows without waiting for other screen
                // updates.
                AcAp.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
            }
            if (showOnMap && CommandClass.mapDlgactive)
            {
                var dlg = CommandClass.mapDlg;
                // The point's X and Y are passed as UTM coordinates and converted to latitude and
                // longitude for the map.
                var latlong = CommandClass.UTMToLatLong(point.X,point.Y);
                dlg.AnimateCar(latlong[0], latlong[1]);
            }
            if (CommandClass.comparing)
            {
                var dlg = CommandClass.znakDlg;
                // While comparing, each tick blanks the sign dialog's data label.
                dlg.labelData.Text = "";
            }
            if (CommandClass.znakWndActive)
            {
                var dlg = CommandClass.znakDlg;
            }

        }



        private void MediaElement_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MediaElement player = sender as MediaElement;
            if (!pause)
            {
                // The flag is static, so it is shared with the play button and with any other
                // instance.
                player.Pause();
            }
            else
            {
                player.Play();
            }
            pause = !pause;


        }
        private void MediaElement_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {


        }
        private void plejer_Loaded(object sender, RoutedEventArgs e)
        {
            MediaElement plr = (MediaElement)sender;
            // Playback starts as soon as the player is loaded, without touching the pause flag.
            plr.Play();

        }

        private void tajmer_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Asks at the AutoCAD command line for a start second and returns focus to the drawing
            // view before checking the answer; a cancelled or invalid prompt leaves the position
            // unchanged.
            var resultValue = AcAp.DocumentManager.MdiActiveDocument.Editor.GetDouble("\nOd sekunde:");
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            if (resultValue.Status != PromptStatus.OK) return;
            plejer.Position = TimeSpan.FromSeconds(resultValue.Value);
        }

        private void buttonPlay_Click(object sender, RoutedEventArgs e)
        {
            if (!pause)
            {
                plejer.Pause();
            }
            else
            {
                plejer.Play();
            }
            pause = !pause;
        }

        private void buttonSituacija_Click(object sender, RoutedEventArgs e)
        {
            Button but = (Button)sender;
            if (!showOnSit)
            {
                but.Foreground = System.Windows.Media.Brushes.LightSeaGreen;
                but.Background = System.Windows.Media.Brushes.White;
            }
            else
            {
                // Switching the drawing marker off also erases the circle still on screen.
                AppExtension.ClearTransientGraphics();
                but.Foreground = System.Windows.Media.Brushes.DarkGray;
                but.Background = System.Windows.Media.Brushes.LightGray;
            }
            showOnSit = !showOnSit;
        }

        private void buttonMapa_Click(object sender, RoutedEventArgs e)
        {
            Button but = (Button)sender;
            if (!showOnMap)
            {
                // Toggling changes only the flag and the button colours; the map itself is updated
                // by the next tick.
                but.Foreground = System.Windows.Media.Brushes.LightSeaGreen;
                but.Background = System.Windows.Media.Brushes.White;
            }
            else
            {
                but.Foreground = System.Windows.Media.Brushes.DarkGray;
                but.Background = System.Windows.Media.Brushes.LightGray;
            }
            showOnMap = !showOnMap;
        }
    }
}
