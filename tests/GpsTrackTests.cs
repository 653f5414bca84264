/*
 * Loads GPS tracks from GPX, NMEA .log and .vbo files through CommandClass.LoadGPXData, and draws
 * them with LOADGPSDATAFILE, which asks for the track and the video by file dialog and for the
 * start station as a typed line. Times come back as tenths of a second since midnight, and
 * positions as projected points plus latitude, longitude and elevation triples. Tests that fill
 * the static trimblLista clear it in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Video;
using Xunit;
using static Tests.AcadTest;

namespace Tests
{
    [Collection("acad")]
    public class GpsTrackTests
    {
        public static readonly object[] Track = { "44.8243", "20.4134", "10:00:00", "44.8250", "20.4140", "10:00:05", "44.8260", "20.4150", "10:00:09" };

        /// <summary>LOADGPSDATAFILE answered as a user does; returns the new polyline.</summary>
        public static Polyline LoadGpsDataFile(string gpx, string video, string station)
        {
            using (AnswerFileDialogs(gpx, video))
                Assert.Contains("LWPOLYLINE", Type("LOADGPSDATAFILE", station));
            // EntLast gives the polyline just drawn, which the output reported as LWPOLYLINE.
            return Open<Polyline>(Utils.EntLast());
        }

        [Fact]
        public void LoadGpsDataFileDrawsTheTrackWithItsFiles()
        {
            NewDrawing();
            string gpx = Gpx("voznja.mp4", Track), video = TempFile(".mp4");
            Polyline pl = LoadGpsDataFile(gpx, video, "1250.5");

            Assert.Equal(3, pl.NumberOfVertices);
            double[] xy = CommandClass.LatLongToUTM(44.8250, 20.4140);
            Assert.Equal(new Point3d(xy[0], xy[1], 0), pl.GetPoint3dAt(1));
            TypedValue[] xdata = pl.GetXDataForApplication("GPS_track").AsArray();
            // The xdata order is the app name, the track file, the video file, then the station as
            // a real.
            Assert.Equal(new object[] { "GPS_track", gpx, video, 1250.5 }, xdata.Select(tv => tv.Value).ToArray());
        }
    
        static List<Point3d> Load(string file, out List<double[]> latlong, out List<int> times, out string video)
        {
            List<Point3d> points = new List<Point3d>();
            latlong = new List<double[]>();
            times = new List<int>();
            video = CommandClass.LoadGPXData(file, ref points, ref latlong, ref times);
            return points;
        }

        [Fact]
        public void GpxGivesTenthsAndTheLinkedVideo()
        {
            string gpx = Gpx("voznja.mp4", Track);
            List<Point3d> points = Load(gpx, out List<double[]> latlong, out List<int> times, out string video);
            // Only the file name from the link's path comes back.
            Assert.Equal("voznja.mp4", video);
            // 10:00:05 is (10·3600 + 5)·10 = 360050 tenths.
            Assert.Equal(new[] { 360000, 360050, 360090 }, times);
            Assert.Equal(new[] { 44.8250, 20.4140, 100 }, latlong[1]);
            Assert.Equal(7453625.860, points[0].X, 3);

            string upper = Path.ChangeExtension(gpx, ".GPX");
            File.Copy(gpx, upper);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // An upper-case .GPX read under German culture, whose decimal separator is a comma,
            // gives the same points.
            try { Assert.Equal(points, Load(upper, out _, out _, out _)); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }

            string noTrack = TempFile(".gpx", "<gpx><wpt lat=\"44\" lon=\"20\"/></gpx>");
            // A file with waypoints but no track points ends in ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => Load(noTrack, out _, out _, out _));
        }

        [Fact]
        public void LogGivesDegreesFromMinutesAndTenths()
        {
            // The $GPRMC fields give the time as hhmmss.ss and latitude and longitude as degrees
            // followed by minutes: 4449.4580 is 44 + 49.4580/60 = 44.8243, and 123456.00 is
            // (12·3600 + 34·60 + 56)·10 = 452960.
            string log = TempFile(".log", "$GPRMC,A,123456.00,4449.4580,N,02024.8040,E", "$GPRMC,A,123457.00,4449.4600,N,02024.8100,E");
            List<Point3d> points = Load(log, out List<double[]> latlong, out List<int> times, out _);
            Assert.Equal(new[] { 452960, 452970 }, times);
            Assert.Equal(44.8243, latlong[0][0], 9);
            Assert.Equal(20.4134, latlong[0][1], 9);
            Assert.Equal(7453625.860, points[0].X, 3);
        }

        [Fact]
        public void VboTakesTrimblePointsWhereTheTimesMeet()
        {
            string vbo = TempFile(".vbo", "File created", "[header]", "sats time lat long", "[data]",
                "007 123456.00 2689.458 -1224.804", "007 123457.70 2689.458 -1224.804");
            // The Trimble point at 452960 replaces the first fix, whose tenth it matches; the
            // second fix, 12:34:57.7 or 452977, has no Trimble point and is projected from its
            // latitude and longitude.
            CommandClass.trimblLista.Add(452960, new Point3d(1, 2, 0));
            try
            {
                List<Point3d> points = Load(vbo, out List<double[]> latlong, out List<int> times, out _);
                Assert.Equal(new[] { 452960, 452977 }, times);
                Assert.Equal(new Point3d(1, 2, 0), points[0]);
                // The .vbo values are in minutes, and −1224.804 gives a longitude of 20.4134, so
                // its sign is turned.
                Assert.Equal(20.4134, latlong[1][1], 9);
                Assert.Equal(7453625.860, points[1].X, 3);
            }
            finally { CommandClass.trimblLista.Clear(); }
        }

        [Fact]
        public void TrimbleFileIsAskedForAndInterpolatedInTenths()
        {
            // With trimblLista empty, loading a .vbo asks for a Trimble text file.
            string vbo = TempFile(".vbo", "[data]", "007 123457.00 2689.458 -1224.804");
            string trimble = TempFile(".txt", "id\tkod\tvreme\tX\tY", "1\tT\t01.05.2020 12:34:56\t100\t200", "2\tT\t01.05.2020 12:34:57\t110\t180");
            try
            {
                List<Point3d> points;
                using (AnswerFileDialogs(trimble))
                    points = Load(vbo, out _, out _, out _);
                // The two rows, one second apart, are interpolated into eleven tenths from 452960
                // to 452970; at 452963 X is 100 + 0.3·10 = 103 and Y is 200 − 0.3·20 = 194.
                Assert.Equal(11, CommandClass.trimblLista.Count);
                Assert.Equal(new Point3d(103, 194, 0).DistanceTo(CommandClass.trimblLista[452963]), 0, 9);
                Assert.Equal(new Point3d(110, 180, 0), points[0]);
            }
            finally { CommandClass.trimblLista.Clear(); }
        }

        [Fact]
        public void ShowPathHandsTheTrackToTheMap()
        {
            NewDrawing();
            Polyline pl = LoadGpsDataFile(Gpx("voznja.mp4", Track), TempFile(".mp4"), "0");
            // SHOWPATH reads the track file from the polyline's GPS_track xdata and puts its
            // latitude, longitude and elevation triples in the static FormMap.putanja.
            Type("SHOWPATH", pl.Handle.ToString());
            Assert.Equal(3, FormMap.putanja.Count);
            Assert.Equal(new[] { 44.8260, 20.4150, 100 }, FormMap.putanja[2]);

            // Here GPS_track follows KAPUSAO xdata and its track has one point; the map path is
            // replaced, not extended.
            ObjectId other = Append(Polyline(0, 0, 10, 0), new TypedValue((int)DxfCode.ExtendedDataRegAppName, "KAPUSAO"), new TypedValue((int)DxfCode.ExtendedDataAsciiString, "DEONICA=A1"),
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, "GPS_track"), new TypedValue((int)DxfCode.ExtendedDataAsciiString, Gpx("b.mp4", Track[0], Track[1], Track[2])));
            Type("SHOWPATH", other.Handle.ToString());
            Assert.Single(FormMap.putanja);
            Assert.DoesNotContain("Exception", Type("SHOWPATH", Append(Polyline(0, 0, 10, 0)).Handle.ToString()));
        }

        [Fact]
        public void MapClickSetsPointOnMap()
        {
            // CallMe takes "latitude:longitude" and stores the projected point in the static
            // pointOnMap.
            CommandClass.mapDlg.CallMe("44.8243:20.4134");
            double[] xy = CommandClass.LatLongToUTM(44.8243, 20.4134);
            Assert.Equal(new Point2d(xy[0], xy[1]), CommandClass.pointOnMap);
        }
    }
}
