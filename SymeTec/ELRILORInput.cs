using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Text;

namespace SymeTec
{
    /// <summary>
    /// Klasa za User Input
    /// </summary>
    public static class ELRILORInput
    {
        /// <summary>
        /// Metoda koja dostavlja string od korisnika.
        /// </summary>
        /// <param name="str">Prompt string, koji se dodaje u komandnu liniju</param>
        /// <returns></returns>
        public static string getstring(string str)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptStringOptions strOpts = new PromptStringOptions(str);
            PromptResult strRes = ed.GetString(strOpts);
            return strRes.StringResult;
        }
        /// <summary>
        /// Metoda koja dostavlja int od korisnika.
        /// </summary>
        /// <param name="str">Prompt string, koji se dodaje u komandnu liniju</param>
        /// <returns></returns>
        public static int? getint(string str)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptIntegerOptions intOpts = new PromptIntegerOptions(str);
            PromptIntegerResult intRes = ed.GetInteger(intOpts);
            // A cancelled or empty answer gives null.
            return intRes.Status == PromptStatus.OK ? intRes.Value : default(int?);
        }
        /// <summary>
        /// Metoda koja dostavlja realan broj od korisnika.
        /// </summary>
        /// <param name="str">Prompt string, koji se dodaje u komandnu liniju</param>
        /// <returns></returns>
        public static double? getreal(string str)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptDoubleOptions douOpts = new PromptDoubleOptions(str);
            PromptDoubleResult douRes = ed.GetDouble(douOpts);
            return douRes.Status == PromptStatus.OK ? douRes.Value : default(double?);
        }
        /// <summary>
        /// Metoda koja dostavlja tačku od korisnika.
        /// </summary>
        /// <param name="str">Prompt string, koji se dodaje u komandnu liniju</param>
        /// <returns></returns>
        public static Point3d? getpoint(string str)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptPointOptions ptOpts = new PromptPointOptions(str);
            PromptPointResult ptRes = ed.GetPoint(ptOpts);
            // Only Cancel maps to null; other non-OK statuses still return Value.
            return ptRes.Status == PromptStatus.Cancel ? default(Point3d?) : ptRes.Value;
        }
        /// <summary>
        /// Metoda koja dostavlja tačku od korisnika.
        /// </summary>
        /// <param name="str">Prompt string, koji se dodaje u komandnu liniju</param>
        /// <param name="pt">Bazna tačka za getpoint</param>
        /// <returns></returns>
        public static Point3d? getpoint(string str, Point3d pt)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptPointOptions ptOpts = new PromptPointOptions(str);
            {
                ptOpts.BasePoint = pt;
                ptOpts.UseBasePoint = true;
            }
            PromptPointResult ptRes = ed.GetPoint(ptOpts);
            return ptRes.Status == PromptStatus.OK ? ptRes.Value : default(Point3d?);
        }
        /// <summary>
        /// Metoda koja dostavlja dužinu od korisnika.
        /// </summary>
        /// <param name="str">Prompt string, koji se dodaje u komandnu liniju</param>
        /// <returns></returns>
        public static double? getdist(string str)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptDistanceOptions disOpts = new PromptDistanceOptions(str);
            PromptDoubleResult disRes = ed.GetDistance(disOpts);
            // As with getint, getreal and getangle, a cancelled prompt gives null.
            return disRes.Status == PromptStatus.OK ? disRes.Value : default(double?);
        }
        /// <summary>
        /// Metoda koja dostavlja ugao od korisnika.
        /// </summary>
        /// <param name="str">Prompt string, koji se dodaje u komandnu liniju</param>
        /// <returns></returns>
        public static double? getangle(string str)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptAngleOptions angOpts = new PromptAngleOptions(str);
            PromptDoubleResult angRes = ed.GetAngle(angOpts);
            return angRes.Status == PromptStatus.OK ? angRes.Value : default(double?);
        }

        /// <summary>
        ///  Metoda koja dostavlja selekciju od korisnika.
        /// </summary>
        /// <param name="str">Prompt string, koji se dodaje u komandnu liniju</param>
        /// <returns></returns>
        public static SelectionSet ssget(string str, TypedValue[] filter)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The prompt is written as a plain message, since the selection options have no
            // message set.
            ed.WriteMessage(str);
            var filterList = new SelectionFilter(filter);
            PromptSelectionOptions pso = new PromptSelectionOptions();
            PromptSelectionResult ss = ed.GetSelection(pso, filterList);
            // Value is null when the selection fails or is cancelled.
            return ss.Value;
        }

        /// <summary>
        /// Metoda koja dostavlja putanju i ime fajla za čuvanje ili citanje.
        /// </summary>
        /// <param name="strName">Prompt string za ime fajla, koji se dodaje u komandnu liniju</param>
        /// <param name="strFileType">Format fajla, npr. "txt files (*.txt)|*.txt" ili samo ".txt"</param>
        /// <param name="i">1-za upis, 2-za čitanje</param>
        /// <returns></returns>
        public static string getfiled(string strName, string strFileType, int i)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptFileNameResult fnRes;
            // Any i other than 1 opens the open-file dialog.
            if (i == 1)
            {

                PromptSaveFileOptions fnOpts = new PromptSaveFileOptions(strName) { Filter = strFileType };
                fnRes = ed.GetFileNameForSave(fnOpts);
            }
            else
            {
                PromptOpenFileOptions fnOpts = new PromptOpenFileOptions(strName) { Filter = strFileType };
                fnRes = ed.GetFileNameForOpen(fnOpts);
            }
            // A cancelled or failed dialog returns an empty string, never null.
            if (fnRes.Status == PromptStatus.OK) return fnRes.StringResult;
            else return "";
        }
        /// <summary>
        /// Metoda koja dostavlja putanju i ime fajla za čuvanje ili citanje.
        /// </summary>
        /// <param name="strName">Prompt string za ime fajla, koji se dodaje u komandnu liniju</param>
        /// <param name="strFileType">Format fajla, npr. "txt files (*.txt)|*.txt" ili samo ".txt"</param>
        /// <param name="defaultdir">Defaultni direktorijum</param>
        /// <param name="i">1-za upis, 2-za čitanje</param>
        /// <returns></returns>
        public static string getfiled(string strName, string strFileType, string defaultdir, int i)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptFileNameResult fnRes;
            if (i == 1)
            {

                PromptSaveFileOptions fnOpts = new PromptSaveFileOptions(strName) { InitialDirectory = defaultdir, Filter = strFileType };
                fnRes = ed.GetFileNameForSave(fnOpts);
            }
            else
            {
                PromptOpenFileOptions fnOpts = new PromptOpenFileOptions(strName) { InitialDirectory = defaultdir, Filter = strFileType };
                fnRes = ed.GetFileNameForOpen(fnOpts);
            }
            if (fnRes.Status == PromptStatus.OK) return fnRes.StringResult;
            else return "";
        }
    }
}
