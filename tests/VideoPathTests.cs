/*
 * Plays a drawn GPS track's video through VIDEOPATH and checks the player's time and station
 * labels, and a side video kept in step with it. Positions are set while paused, and Pump lets the
 * open forms run before labels and positions are read.
 */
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
    public class VideoPathTests
    {
        [Fact]
        public void VideoPathPlaysTheVideoAndShowsTheStation()
        {
            NewDrawing();
            string video = TempFile(".mp4");
            string log = TempFile(".log", "$GPRMC,A,100000.00,4449.4580,N,02024.8040,E", "$GPRMC,A,100005.00,4449.5000,N,02024.8400,E", "$GPRMC,A,100009.00,4449.5600,N,02024.9000,E");
            Polyline axis = GpsTrackTests.LoadGpsDataFile(log, video, "1000");
            Type("VIDEOPATH", axis.Handle.ToString());
            VideoPlayer player = Application.OpenForms.OfType<VideoPlayer>().Single();
            try
            {
                Assert.Equal(video, player.axWindowsMediaPlayer1.URL);
                player.axWindowsMediaPlayer1.Ctlcontrols.pause();
                player.axWindowsMediaPlayer1.Ctlcontrols.currentPosition = 7.4;
                Pump(400);
                Assert.Equal("00:00:07", player.tajmer.Text);
                // 7.4 s lies 2.4 s after the second fix and 1.6 s before the third; the expected
                // station is the third vertex's distance plus the start station 1000, with no
                // decimals.
                double station = axis.GetDistAtPoint(axis.GetPoint3dAt(2)) + 1000;
                Assert.Equal(SymeTec.CsUtil.realtostat(station, 0), player.stacionaze.Text);

                // The side video's two dialogs are answered with a video and then a GPX track
                // whose first two points match the log's first two fixes.
                using (AnswerFileDialogs(TempFile(".mp4"), Gpx("bocni.mp4", GpsTrackTests.Track)))
                    Controls(player).OfType<Button>().Single(b => b.Text == "Bočni video").PerformClick();
                Assert.True(VideoPlayer.SIDEVIDEOON);
                SideVideo side = Application.OpenForms.OfType<SideVideo>().Single();
                player.axWindowsMediaPlayer1.Ctlcontrols.currentPosition = 3;
                Pump(400);
                // At 3 s the main track is closer in time to its fix at 5 s, whose position
                // matches the side track's point at 10:00:05, so the side video is expected at 5
                // s.
                Assert.Equal(5, side.axWindowsMediaPlayer1.Ctlcontrols.currentPosition, 0);
                side.Close();
                Assert.False(VideoPlayer.SIDEVIDEOON);
            }
            finally { player.Close(); }
        }

        [Fact]
        public void SideVideoSeeksToTheNearestTrackPoint()
        {
            string gpx = TempFile(".log", "$GPRMC,A,100000.00,4449.4580,N,02024.8040,E", "$GPRMC,A,100003.00,4449.5580,N,02024.9040,E");
            SideVideo side = new SideVideo(TempFile(".mp4"), gpx);
            try
            {
                side.axWindowsMediaPlayer1.Ctlcontrols.pause();
                double[] xy = CommandClass.LatLongToUTM(44.8259, 20.4150);
                // The point lies near the second fix, logged 3 s after the first, so the side
                // video seeks to 3 s.
                side.SynchronizeWithParent(new Point3d(xy[0] + 3, xy[1] - 2, 0));
                Assert.Equal(3, side.axWindowsMediaPlayer1.Ctlcontrols.currentPosition, 1);

                // Without a track file, synchronising leaves the position where it was.
                SideVideo empty = new SideVideo(TempFile(".mp4"));
                empty.axWindowsMediaPlayer1.Ctlcontrols.pause();
                empty.axWindowsMediaPlayer1.Ctlcontrols.currentPosition = 5;
                empty.SynchronizeWithParent(new Point3d(xy[0], xy[1], 0));
                Assert.Equal(5, empty.axWindowsMediaPlayer1.Ctlcontrols.currentPosition);
            }
            finally { side.Close(); }
        }
    }
}
