using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Microsoft.Win32;
using Video;




[assembly: ExtensionApplication(typeof(AppExtension))]
namespace Video
{
    /// <summary>
    /// Registered through the ExtensionApplication attribute, so AutoCAD creates it when the
    /// assembly loads; Initialize and Terminate do nothing.
    /// </summary>
    public class AppExtension : IExtensionApplication
    {
        /// <summary>
        /// Drawables shown as transient graphics; null means nothing has been drawn.
        /// </summary>
        public static DBObjectCollection _transientgraphics;
        public void Initialize() { }

        public void Terminate() { }

        //static functions
        public static void ClearTransientGraphics()
        {

            // Each stored drawable is erased from the transient manager and then disposed; the
            // collection is then dropped, since null means nothing is drawn.
            TransientManager TM = TransientManager.CurrentTransientManager;

            IntegerCollection intCol = new IntegerCollection();
            if (_transientgraphics != null)
            {
                foreach (DBObject Ent in _transientgraphics)
                {
                    TM.EraseTransient(Ent, intCol);
                    Ent.Dispose();
                }
                _transientgraphics = null;
            }
        }

    }




    /// <summary>
    /// ComVisible is required for the form to serve as WebBrowser.ObjectForScripting; the page
    /// reaches CallMe through window.external.
    /// </summary>
    [ComVisible(true)] //za javascript prozori
    public class FormMap : Form
    {
        /// <summary>
        /// Path points for ShowPath, each as {latitude, longitude} in degrees; must be set before
        /// ShowPath runs.
        /// </summary>
        public static List<double[]> putanja;

        public WebBrowser webBrowser1;
        private System.ComponentModel.IContainer components = null;

        public FormMap()
        {
            // Feature keys must be written before InitializeComponent creates the WebBrowser,
            // because the emulation mode is read when the control starts; without it the control
            // renders in IE7 mode.
            SetBrowserFeatureControl();
            InitializeComponent();
        }
        /// <summary>
        /// Writes a DWORD under the current user's FeatureControl key, named after the executable.
        /// It therefore applies to every WebBrowser in this host process and remains after the
        /// process exits. CreateSubKey opens the key if it already exists.
        /// </summary>
        private void SetBrowserFeatureControlKey(string feature, string appName, uint value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(
                String.Concat(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\", feature),
                RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                key.SetValue(appName, value, RegistryValueKind.DWord);
            }
        }
        private void SetBrowserFeatureControl()
        {
            // http://msdn.microsoft.com/en-us/library/ee330730.aspx#browser_emulation
            // DebugMode(F12 TOOLS in runtime) crashes embedded WebBrowserControl (Stop/exlostion debug :)) for devenv.exe IE8 ? 
            // .. hostapp not found auto exit with code -1.
            //
            var appName = System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            // IDE and designer hosts are skipped, so design-time sessions do not get these keys.
            if (String.Compare(appName, "devenv.exe", true) == 0 || String.Compare(appName, "XDesProc.exe", true) == 0) return;

            SetBrowserFeatureControlKey("FEATURE_BROWSER_EMULATION", appName, GetBrowserEmulationMode()); // Webpages containing standards-based !DOCTYPE directives are displayed in IE10 Standards mode.
            SetBrowserFeatureControlKey("FEATURE_AJAX_CONNECTIONEVENTS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_MANAGE_SCRIPT_CIRCULAR_REFS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_DOMSTORAGE", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_GPU_RENDERING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_IVIEWOBJECTDRAW_DMLT9_WITH_GDI", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_LEGACY_COMPRESSION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_LOCALMACHINE_LOCKDOWN", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_OBJECT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_SCRIPT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_NAVIGATION_SOUNDS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_SCRIPTURL_MITIGATION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_SPELLCHECKING", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_STATUS_BAR_THROTTLING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_TABBED_BROWSING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_VALIDATE_NAVIGATE_URL", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_DOCUMENT_ZOOM", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_POPUPMANAGEMENT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_MOVESIZECHILD", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_ADDON_MANAGEMENT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_WEBSOCKET", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WINDOW_RESTRICTIONS", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_XMLHTTP", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_NINPUT_LEGACYMODE", appName, 0);
        }
        /// <summary>
        /// Maps the installed IE major version to an emulation value. svcVersion is read first
        /// because on IE10 and later the Version value does not hold the real version. If the
        /// string does not parse, TryParse leaves 0 and the mode stays 11000, as it does for
        /// versions above 10.
        /// </summary>
        private UInt32 GetBrowserEmulationMode()
        {
            int browserVersion = 7;
            using (var ieKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer",
                RegistryKeyPermissionCheck.ReadSubTree,
                System.Security.AccessControl.RegistryRights.QueryValues))
            {
                var version = ieKey.GetValue("svcVersion");
                if (null == version)
                {
                    version = ieKey.GetValue("Version");
                    if (null == version) throw new ApplicationException("Microsoft Internet Explorer is required!");
                }
                int.TryParse(version.ToString().Split('.')[0], out browserVersion);
            }

            UInt32 mode = 11000; // Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 Standards mode.
            switch (browserVersion)
            {
                case 7:
                    mode = 7000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode.
                    break;
                case 8:
                    mode = 8000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode.
                    break;
                case 9:
                    mode = 9000; // Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.                    
                    break;
                case 10:
                    mode = 10000; // Internet Explorer 10.
                    break;
            }
            return mode;
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {

        }

        private void FormMap_Load(object sender, EventArgs e)
        {
            // Keeps the control on the generated page, so clicks inside the map cannot navigate it
            // away.
            webBrowser1.AllowNavigation = false;
            string html =

                                "<!DOCTYPE html>" +
                                        "<html>" +
                                            "<head>" +
                                                    "<meta charset=\"utf-8\" />" +
                                                    "<title>Stranica</title>" +
                                                    "</script>" +
                                                    "<script src=\"http://maps.googleapis.com/maps/api/js?key=YOUR_API_KEY\"></script>" +

                                            "</head><body>" +


                                        "<!-- The content that will be loaded and displayed. -->" +
                                            "<div class=\"fragment homepage\">" +

                                            "<header aria-label=\"Header content\" role=\"banner\">" +
                                            "<div id=\"googleMap\" style=\"width:757px; height:440px;\"></div>" +


                                            "<section aria-label=\"Main content\" role=\"main\">" +
                                    "<body>" +
                                        "<script>" +
                                        "var mapProp = {center: new google.maps.LatLng(44.8243, 20.4134),zoom: 8, mapTypeId: google.maps.MapTypeId.HYBRID};" +

                                        "var map = new google.maps.Map(document.getElementById(\"googleMap\"), mapProp);" +
                                        "var Path = []; " +
                                        "var markerCar=new google.maps.Marker({ position: new google.maps.LatLng(0, 0),icon: 'http://www.markers.example/marker1.png' }); " +
                                        "markerCar.setMap(map);" +

                                        "var coords = new google.maps.LatLng(44.8243, 20.4314);" +
                                        "function initialize() {" +
                                            "}" +
"google.maps.event.addDomListener(window, 'load', initialize);" +

 "function GetCoords() {" +
    "google.maps.event.addListener(map, 'click', function GetMapPointCoordinates(event) { " +
    "coords = event.latLng; " +
    "var lat = event.latLng.lat(); " +
    "var lng = event.latLng.lng(); " +
    "google.maps.event.clearInstanceListeners(map); " +
    "window.external.CallMe(coords.lat() + \":\" + coords.lng()); " +
    "}); " +
    "}" +
        "function CreatePutanja(x, y) "+
        "{" +
            "Path.push(new google.maps.LatLng(x, y)); " +
        "}" +
        "function ShowPositionMarker(x, y) " +
        "{" +
            "markerCar.setPosition(new google.maps.LatLng(x, y)); " +
        "}" +
        "function ShowPath() " +
        "{ " +
            "var mapPath=new google.maps.Polyline({path:Path, " +
                "strokeColor:\"#0FFFFF\"," +
                "strokeOpacity:0.8," +
                "strokeWeight:4," +
                "}); " +
            "mapPath.setMap(map); " +
        "}" +
          "function ShowMarker(x, y, info) " +
          "{ " +
              "var marker=new google.maps.Marker({position: " +
               "new google.maps.LatLng(x, y), " +
                        "title:\"Coordinates:\"," +
                   "}); " +
              "marker.setMap(map);" +
  "var infoMark=new google.maps.InfoWindow({content:info}); " +
  "infoMark.open(map,marker); " +
          "}" +
  "</script>" +
  "</body>" +
        "</section>" +
        "</div>" +
        "</body>" +
        "</html>";
            // Set before DocumentText so window.external is available when the page script runs.
            webBrowser1.ObjectForScripting = this;

            // The page functions exist only once this document has loaded, so ShowPoint, ShowPath,
            // AnimateCar and GetPointFromMaps depend on that. The car marker sits at 0,0 until
            // AnimateCar moves it.
            webBrowser1.DocumentText = html;

        }
        /// <summary>
        /// Called from the page's click listener with "lat:lng". JavaScript writes numbers with a
        /// dot, so parsing uses the invariant culture; the current culture could read the dot
        /// differently. The converted point goes to CommandClass.pointOnMap, since nothing waits
        /// for a return value.
        /// </summary>
        public void CallMe(String arg)
        {
            string[] koord = arg.Split(":".ToCharArray());
            double lat = Convert.ToDouble(koord[0], System.Globalization.CultureInfo.InvariantCulture);
            double lng = Convert.ToDouble(koord[1], System.Globalization.CultureInfo.InvariantCulture);
            double[] xy = CommandClass.LatLongToUTM(lat, lng);
            CommandClass.pointOnMap = new Autodesk.AutoCAD.Geometry.Point2d(xy[0], xy[1]);
        }
        /// <summary>
        /// X is latitude and Y longitude in degrees. info becomes the HTML content of an info
        /// window opened on a new marker, and each call adds another marker.
        /// </summary>
        public void ShowPoint(double X, double Y, string info)
        {
            webBrowser1.Document.InvokeScript("ShowMarker", new object[] { X, Y, info });
        }
        /// <summary>
        /// The page's Path array is never reset, so every call appends all of putanja again and
        /// draws another polyline over the earlier ones.
        /// </summary>
        public void ShowPath()
        {
            foreach (double[] ll in putanja)
            {
                webBrowser1.Document.InvokeScript("CreatePutanja", new object[] { ll[0], ll[1] });
            }
            webBrowser1.Document.InvokeScript("ShowPath");
        }
        public void AnimateCar(double x, double y)
        {
            webBrowser1.Document.InvokeScript("ShowPositionMarker", new object[] { x, y });
        }
        public void TestJSFunc()
        {
            //Invoke JavaScript and return string result value or not
            webBrowser1.Document.InvokeScript("AddInfoToAlignment", new object[] { "!!!!!" });
        }
        private void FormMap_FormClosed(object sender, FormClosedEventArgs e)
        {
            CommandClass.mapDlgactive = false;
        }

        /// <summary>
        /// Arms a one-shot click listener in the page. After the first click it removes all map
        /// listeners and sends the point to CallMe. The point is not known here, so this always
        /// returns null, and the result arrives in CommandClass.pointOnMap.
        /// </summary>
        public double[] GetPointFromMaps()
        {
            webBrowser1.ObjectForScripting = this;
            webBrowser1.Document.InvokeScript("GetCoords");

            return null;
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
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(757, 440);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            // 
            // FormMap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(757, 440);
            this.Controls.Add(this.webBrowser1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMap";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Google Maps view";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMap_FormClosed);
            this.Load += new System.EventHandler(this.FormMap_Load);
            this.ResumeLayout(false);

        }
        #endregion

    }
    /// <summary>
    /// Lists the traffic signs found at a drawing location. datalist holds one row of strings per
    /// sign, and each list item's text is the sign id.
    /// </summary>
    public class Form2 : Form
    {
        public ObjectIdCollection ssOidColl;

        private GroupBox groupBox1;
        public Label labelData;
        public ListView listView1;
        private PictureBox pictureBox1;

        public List<List<string>> datalist = new List<List<string>>();
        public string _path = "";
        private System.ComponentModel.IContainer components = null;
        //
        //  Konstruktori i destruktori od forme.
        //

        public Form2()
        {
            InitializeComponent();
            RegistryKey myKey = Registry.CurrentUser;
            // OpenSubKey returns null for a missing key, so a missing level ends in a
            // NullReferenceException, caught here, and _path stays empty. InstallFolder must end
            // with a separator, since the image name is appended to it directly. The key is closed
            // when read.
            try { using (RegistryKey kapusao = myKey.OpenSubKey(@"Software\ValnoTro\KaPuSaO")) _path = (string)kapusao.GetValue("InstallFolder"); }
            catch (System.SystemException)
            { Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Nije nađena putanja instalacije programa!"); }

        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {

        }

        private void Form2_Load(object sender, EventArgs e)
        {

        }

        private void Form2_FormClosed(object sender, FormClosedEventArgs e)
        {
            CommandClass.comparing = false;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            //podesava se slika za odabrani znak, i spisak informacija o njemu
            if (listView1.SelectedIndices.Count <= 0)
            {
                return;
            }

            int itemIdx = listView1.SelectedIndices[0];


            if (itemIdx >= 0)
            {
                string id = listView1.Items[itemIdx].Text;

                // The id is matched against field 3 after its first four characters. Each row
                // needs at least ten fields; a list item with no matching row leaves data null,
                // and the next line throws.
                List<string> data = datalist.Find(x => x[3].Substring(4) == id);
                labelData.Text = data[4] + "\n" + data[5] + "\n" + data[6] + "\n" + data[7] + "\n" + data[8] + "\n" + data[9];

                try
                {
                    pictureBox1.ImageLocation = _path + "Images//Znak_" + id + ".jpg";
                }
                finally { }
            }
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.labelData = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.listView1);
            this.groupBox1.Controls.Add(this.labelData);
            this.groupBox1.Location = new System.Drawing.Point(16, 20);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox1.Size = new System.Drawing.Size(356, 666);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Signalizacija nađena na lokaciji na crtežu:";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.pictureBox1.Location = new System.Drawing.Point(8, 390);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(342, 271);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // listView1
            // 
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(6, 20);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(344, 153);
            this.listView1.TabIndex = 3;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.List;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // labelData
            // 
            this.labelData.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelData.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelData.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.labelData.Location = new System.Drawing.Point(6, 189);
            this.labelData.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelData.Name = "labelData";
            this.labelData.Size = new System.Drawing.Size(343, 179);
            this.labelData.TabIndex = 2;
            this.labelData.Text = "KaPuSaO data...";
            this.labelData.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(388, 700);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form2";
            this.ShowInTaskbar = false;
            this.Text = "Saobraćajni znaci";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form2_FormClosed);
            this.Load += new System.EventHandler(this.Form2_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    } //end class Form2



}
