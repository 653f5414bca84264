/*
 * Shows a video in an always-on-top Windows Media Player window with a one-pixel red line kept at
 * the player's horizontal centre. When the form is built with a GPX file, the track's points,
 * coordinate pairs and times are loaded into its lists. SynchronizeWithParent(Point3d) then finds
 * the track point nearest a drawing point and plays the video from that point's time offset.
 * Closing the form clears VideoPlayer.SIDEVIDEOON.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using AutoCAD = Autodesk.AutoCAD.ApplicationServices.Core;


namespace Video
{
    public class SideVideo : Form
    {
        public AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
        private GroupBox koncanica;
        /// <summary>
        /// Static, so all SideVideo instances share it; the GPX constructor passes it to
        /// LoadGPXData by ref.
        /// </summary>
        public static List<double[]> putanja = new List<double[]>();
        private List<Point3d> ptlist = new List<Point3d>();
        private List<int> timeLista = new List<int>();
        public double _delay = 0;
        public double pos = 0;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        ///  Required method for Designer support – do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SideVideo));
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            this.koncanica = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWindowsMediaPlayer1
            // 
            this.axWindowsMediaPlayer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.axWindowsMediaPlayer1.Enabled = true;
            this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(0, 0);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer1.OcxState")));
            this.axWindowsMediaPlayer1.Size = new System.Drawing.Size(869, 516);
            this.axWindowsMediaPlayer1.TabIndex = 1;
            this.axWindowsMediaPlayer1.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.axWindowsMediaPlayer1_PlayStateChange);
            this.axWindowsMediaPlayer1.Resize += new System.EventHandler(this.axWindowsMediaPlayer1_Resize);
            // 
            // koncanica
            // 
            this.koncanica.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.koncanica.BackColor = System.Drawing.Color.Red;
            this.koncanica.ForeColor = System.Drawing.Color.Red;
            this.koncanica.Location = new System.Drawing.Point(432, 0);
            this.koncanica.MaximumSize = new System.Drawing.Size(1, 0);
            this.koncanica.MinimumSize = new System.Drawing.Size(1, 470);
            this.koncanica.Name = "koncanica";
            this.koncanica.Size = new System.Drawing.Size(1, 470);
            this.koncanica.TabIndex = 2;
            this.koncanica.TabStop = false;
            // 
            // SideVideo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(871, 517);
            this.Controls.Add(this.koncanica);
            this.Controls.Add(this.axWindowsMediaPlayer1);
            this.Name = "SideVideo";
            this.Text = "Bočni video";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SideVideo_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            this.ResumeLayout(false);

        }

        public SideVideo(string VideoFile, string GpxFile)
        {
            InitializeComponent();
            CommandClass.LoadGPXData(GpxFile, ref ptlist, ref putanja,ref timeLista);
            axWindowsMediaPlayer1.URL = VideoFile;

        }
        /// <summary>
        /// Without a GPX file the track lists stay empty, so SynchronizeWithParent(Point3d) returns
        /// without seeking.
        /// </summary>
        public SideVideo(string VideoFile)
        {
            InitializeComponent();
            axWindowsMediaPlayer1.URL = VideoFile;
        }

        private void SideVideo_FormClosed(object sender, FormClosedEventArgs e)
        {
            VideoPlayer.SIDEVIDEOON = false;
        }

        public void SynchronizeWithParent(double ts)
        {
            axWindowsMediaPlayer1.Ctlenabled = true;

            pos = axWindowsMediaPlayer1.Ctlcontrols.currentPosition;


        }
        /// <summary>
        /// sinhroniacija po tacki
        /// </summary>
        public void SynchronizeWithParent(Point3d Pt)
        {
            // An X below 7,000,000 is shifted up by 7,000,000 and Z is set to 0 before distances
            // are compared; for example, X 500,000 becomes 7,500,000.
            if (Pt.X < 7e+6)
                Pt = new Point3d(Pt.X + 7000000, Pt.Y, 0);
            var qr = from pt in ptlist orderby Pt.DistanceTo(pt) select pt;
            int count = qr.ToList().Count();
            if (count == 0) return;
            var najbliza = qr.ToList()[0];
            var indeks = ptlist.IndexOf(najbliza);
            var t = timeLista[indeks];

            // Track times are ints in tenths of a second and both divisions are integer, so the
            // offset is in whole seconds: t 12345 with a first time of 12000 gives 1234 - 1200 =
            // 34 s.
            axWindowsMediaPlayer1.Ctlcontrols.currentPosition = (t / 10 - (timeLista[0]/10));
            axWindowsMediaPlayer1.Ctlcontrols.play();

        }

        private void axWindowsMediaPlayer1_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
        }

        private void axWindowsMediaPlayer1_Resize(object sender, EventArgs e)
        {
            // Keeps the red line at the player's centre and full height; a width of 869 gives
            // 434.5, which Convert.ToInt32 rounds to the even value 434.
            koncanica.Location = new Point(Convert.ToInt32(axWindowsMediaPlayer1.Size.Width / 2.0), 0);
            koncanica.Height = axWindowsMediaPlayer1.Size.Height;
        }
    }
}
