using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SymeTec;


namespace Video
{
    /// <summary>
    /// Video osovine u nemodalnom prozoru: pušta video iz GPS_track XData osovine i prikazuje vreme
    /// i stacionažu tekuće tačke traga; bočni video (SideVideo) prati tu tačku.
    /// </summary>
    public class VideoPlayer : Form
    {
        /// <summary>
        /// This is static and public, so every VideoPlayer shares it. The tick uses bocniVideo only
        /// while it is true.
        /// </summary>
        public static bool SIDEVIDEOON = false;

        public AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
        public Label tajmer;
        public Label stacionaze;
        private Button buttonBocniVideo;
        private Timer timer1;
        private Polyline osovina;
        private double start = 0;
        private List<Point3d> ptlist = new List<Point3d>();
        private List<double[]> llLista = new List<double[]>();
        private List<int> timeLista = new List<int>();
        private SideVideo bocniVideo;
        private int indeks = -1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// XData GPS_track osovine: [1] GPS fajl, [2] video fajl, [3] početna stacionaža.
        /// </summary>
        public VideoPlayer(Polyline plosovina)
        {
            InitializeComponent();
            osovina = plosovina;
            // Index 0 is the registered application name, so the data start at 1. An osovina
            // without GPS_track XData gives a null buffer and throws here.
            TypedValue[] podaci = osovina.GetXDataForApplication("GPS_track").AsArray();
            start = Convert.ToDouble(podaci[3].Value);
            CommandClass.LoadGPXData(podaci[1].Value.ToString(), ref ptlist, ref llLista, ref timeLista);
            axWindowsMediaPlayer1.URL = podaci[2].Value.ToString();
            stacionaze.Text = CsUtil.realtostat(start, 0);
            timer1.Start();
        }

        /// <summary>
        /// Kao UserControl1.tajmer_Tick: prva tačka traga čije vreme od početka traga (u desetinkama
        /// sekunde) nije pre sekunde videa daje stacionažu (dužina po osovini do tačke plus početna
        /// stacionaža).
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            TimeSpan atime = TimeSpan.FromSeconds(axWindowsMediaPlayer1.Ctlcontrols.currentPosition);
            tajmer.Text = atime.ToString(@"hh\:mm\:ss");
            // Only whole seconds count: at 00:01:05.7 this is 65, which is compared below as 650
            // tenths.
            int sekunde = atime.Hours * 3600 + atime.Minutes * 60 + atime.Seconds;
            // timeLista must hold at least one time, or every tick throws.
            int startSeconds = timeLista[0];
            // Suppose the track starts at 1000 and the video is at 65 s: this picks the first time
            // of at least 1650. With times in ascending order, that is the earliest point not
            // before the video.
            var qr = from time in timeLista where sekunde * 10 <= time - startSeconds select time;
            // Past the last track point the timer still advances, but the station label keeps its
            // last value.
            if (qr.Count() == 0) return;
            int novi = timeLista.IndexOf(qr.First());

            stacionaze.Text = CsUtil.realtostat(osovina.GetDistAtPoint(ptlist[novi]) + start, 0);
            // Bočni video dobija svaku novu tekuću tačku traga.
            if (SIDEVIDEOON && novi != indeks) bocniVideo.SynchronizeWithParent(ptlist[novi]);
            indeks = novi;
        }

        private void buttonBocniVideo_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofVideo = new OpenFileDialog();
            ofVideo.Title = "Odabrati bočni video fajl";
            ofVideo.Filter = "MP4 video format file (*.MP4)|*.mp4|MOV video format file (*.MOV)|*.mov|Any video format file (*.*)|*.*";
            if (ofVideo.ShowDialog() != DialogResult.OK) return;

            OpenFileDialog ofGps = new OpenFileDialog();
            ofGps.Title = "Odabrati fajl sa GPS podacima bočnog videa";
            ofGps.Filter = "VBOX track format file (*.VBO)|*.vbo|GPS exchange format file (*.GPX)|*.gpx|GPS log file (*.LOG)|*.log|All GPS data files (*.*)|*.*";
            if (ofGps.ShowDialog() != DialogResult.OK) return;

            bocniVideo = new SideVideo(ofVideo.FileName, ofGps.FileName);
            bocniVideo.Show();
            // This makes the next tick send the current point to the new side video even if that
            // point has not changed.
            indeks = -1;
            SIDEVIDEOON = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            this.tajmer = new System.Windows.Forms.Label();
            this.stacionaze = new System.Windows.Forms.Label();
            this.buttonBocniVideo = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWindowsMediaPlayer1
            // 
            this.axWindowsMediaPlayer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(0, 0);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.Size = new System.Drawing.Size(800, 450);
            this.axWindowsMediaPlayer1.TabIndex = 0;
            // 
            // tajmer
            // 
            this.tajmer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tajmer.Location = new System.Drawing.Point(8, 462);
            this.tajmer.Name = "tajmer";
            this.tajmer.Size = new System.Drawing.Size(80, 20);
            this.tajmer.TabIndex = 1;
            this.tajmer.Text = "00:00:00";
            // 
            // stacionaze
            // 
            this.stacionaze.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.stacionaze.Location = new System.Drawing.Point(96, 462);
            this.stacionaze.Name = "stacionaze";
            this.stacionaze.Size = new System.Drawing.Size(120, 20);
            this.stacionaze.TabIndex = 2;
            // 
            // buttonBocniVideo
            // 
            this.buttonBocniVideo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBocniVideo.Location = new System.Drawing.Point(692, 458);
            this.buttonBocniVideo.Name = "buttonBocniVideo";
            this.buttonBocniVideo.Size = new System.Drawing.Size(100, 25);
            this.buttonBocniVideo.TabIndex = 3;
            this.buttonBocniVideo.Text = "Bočni video";
            this.buttonBocniVideo.Click += new System.EventHandler(this.buttonBocniVideo_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 250;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // VideoPlayer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 491);
            this.Controls.Add(this.axWindowsMediaPlayer1);
            this.Controls.Add(this.tajmer);
            this.Controls.Add(this.stacionaze);
            this.Controls.Add(this.buttonBocniVideo);
            this.Name = "VideoPlayer";
            this.Text = "Video osovine";
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
