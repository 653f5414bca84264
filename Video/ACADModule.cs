using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace ACADModule
{
    public static class Util
    {
        /// <summary>
        /// Handle objekta kao heksadecimalni string, koji Database.GetObjectId čita nazad.
        /// </summary>
        public static string ObjectIdToHandleString(ObjectId oid)
        {
            return oid.Handle.ToString();
        }
    }

    public static class ZnakNosac
    {
        /// <summary>
        /// Nazivi deonica: ključevi rečnika "KAPUSAO" u rečniku imenovanih objekata crteža.
        /// </summary>
        public static List<string> ListaDeonica()
        {
            return KljuceviRecnika("KAPUSAO");
        }

        /// <summary>
        /// Ključevi imenovanog rečnika; GetAt baca izuzetak kada rečnik ne postoji.
        /// </summary>
        internal static List<string> KljuceviRecnika(string imeRecnika)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // Only reads; the transaction is disposed without Commit, which in AutoCAD aborts it.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary recnik = (DBDictionary)tr.GetObject(nod.GetAt(imeRecnika), OpenMode.ForRead);
                // ToList runs here so the keys are read while the dictionary is still open in the
                // transaction. A lazy query would be enumerated only after disposal.
                return recnik.Select(entry => entry.Key).ToList();
            }
        }
    }

    public static class FilterReport
    {
        /// <summary>
        /// Znakovi na nosaču: blokovi čiji KAPUSAO XData sadrži "NOSAC=handle", traženi među ids,
        /// ili u celom tekućem prostoru kada je lista prazna.
        /// </summary>
        public static ObjectIdCollection GetZnakoviForNosac(string handle, List<ObjectId> ids)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectIdCollection znakovi = new ObjectIdCollection();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Replacing ids changes only the local reference. The caller's list stays empty.
                if (ids.Count == 0) ids = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).ToList();
                foreach (ObjectId oid in ids)
                {
                    // Entities that are not blocks give null through as, and blocks without
                    // KAPUSAO XData give a null buffer; both are skipped.
                    ResultBuffer rb = (tr.GetObject(oid, OpenMode.ForRead) as BlockReference)?.GetXDataForApplication("KAPUSAO");
                    // This is an ordinal, case-sensitive match of the whole string, so the handle
                    // must be written exactly as stored: "NOSAC=2A" matches neither "NOSAC=2a" nor
                    // "NOSAC=2A ".
                    if (rb != null && rb.AsArray().Any(tv => tv.Value as string == "NOSAC=" + handle)) znakovi.Add(oid);
                }
                tr.Commit();
            }
            return znakovi;
        }
    }

    /// <summary>
    /// Dijalog sa ključevima imenovanog rečnika; OK upisuje odabrani ključ (ili više njih, odvojene
    /// zarezom) u strResult, Cancel ga ostavlja praznim.
    /// </summary>
    public class SelectDesignItem : Form
    {
        public string strResult = "";

        private ListBox listBox1;
        private Button buttonOK;
        private Button buttonCancel;
        private System.ComponentModel.IContainer components = null;

        public SelectDesignItem(string imeRecnika, bool viseStavki)
        {
            InitializeComponent();
            listBox1.SelectionMode = viseStavki ? SelectionMode.MultiExtended : SelectionMode.One;
            // KljuceviRecnika throws when the dictionary is missing, so the constructor fails
            // before the dialog can be shown.
            listBox1.Items.AddRange(ZnakNosac.KljuceviRecnika(imeRecnika).ToArray());
            Text = imeRecnika;
        }

        /// <summary>
        /// buttonOK has DialogResult.OK, so the form closes after this handler and ShowDialog
        /// returns OK with strResult already set. OK with nothing selected gives an empty string,
        /// as Cancel does.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            strResult = string.Join(",", listBox1.SelectedItems.Cast<string>());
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
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Location = new System.Drawing.Point(12, 12);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(260, 199);
            this.listBox1.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(116, 222);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(197, 222);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Otkaži";
            // 
            // SelectDesignItem
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 257);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDesignItem";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
