// Stand-in for Windows Media Player's ActiveX control (AxWMPLib), which needs COM and is not on
// these machines. It decodes no video: it keeps the position, which moves on with the clock while
// playing, and paints a plain panel with the file name and the position. Only the members that
// the plug-ins call.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;
        public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; }
    }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        /// <summary>Windows Media Player's play states: 2 paused, 3 playing.</summary>
        const int Paused = 2, Playing = 3;
        readonly Timer repaint = new Timer { Interval = 250 };
        string url = "";

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new WMPControls(this);
            repaint.Tick += (s, e) => Invalidate();
        }

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public AxHost.State OcxState { get; set; }
        public bool Ctlenabled { get; set; } = true;
        public WMPControls Ctlcontrols { get; }

        /// <summary>Opens the file and plays it from the start, as the control does by default.</summary>
        public string URL
        {
            get => url;
            set
            {
                url = value ?? "";
                Ctlcontrols.currentPosition = 0;
                Ctlcontrols.play();
            }
        }

        public void BeginInit() { }
        public void EndInit() { }

        internal void OnPlayStateChange(bool playing)
        {
            repaint.Enabled = playing;
            Invalidate();
            PlayStateChange?.Invoke(this, new _WMPOCXEvents_PlayStateChangeEvent(playing ? Playing : Paused));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.Black);
            TimeSpan t = TimeSpan.FromSeconds(Ctlcontrols.currentPosition);
            TextRenderer.DrawText(e.Graphics, System.IO.Path.GetFileName(url) + "\n" + t.ToString(@"hh\:mm\:ss"), Font, ClientRectangle, Color.White,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>The player's transport: the position in seconds, play and pause.</summary>
        public class WMPControls
        {
            readonly AxWindowsMediaPlayer player;
            double position;
            DateTime? playingSince;
            internal WMPControls(AxWindowsMediaPlayer player) { this.player = player; }

            public double currentPosition
            {
                get => position + (playingSince.HasValue ? (DateTime.Now - playingSince.Value).TotalSeconds : 0);
                set
                {
                    position = value;
                    if (playingSince.HasValue) playingSince = DateTime.Now;
                    player.Invalidate();
                }
            }

            public void play()
            {
                if (playingSince.HasValue) return;
                playingSince = DateTime.Now;
                player.OnPlayStateChange(true);
            }

            public void pause()
            {
                if (!playingSince.HasValue) return;
                position = currentPosition;
                playingSince = null;
                player.OnPlayStateChange(false);
            }
        }
    }
}
