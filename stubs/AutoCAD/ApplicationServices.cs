// Stand-in for AutoCAD's application services (Autodesk.AutoCAD.ApplicationServices and .Core):
// one open drawing and the dialogs that the plug-ins show. Only what they call. Not AutoCAD.
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static void ShowModelessDialog(Form formToShow) => formToShow.Show();
        public static void ShowModelessDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => formToShow.Show();
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => formToShow.ShowDialog();
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; } = new Document();
    }

    /// <summary>A drawing open in the editor.</summary>
    public class Document
    {
        public Document()
        {
            Database = new Database();
            Editor = new Editor(this);
        }
        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;
        public DocumentLock LockDocument() => new DocumentLock();
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>Writes the alert to the command line.</summary>
        public static void ShowAlertDialog(string message) => Console.Out.Write("\n" + message);
    }
}
