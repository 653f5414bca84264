using Autodesk.AutoCAD.Geometry;
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace SymeTec
{
    class ELRILOREntity
    {
        public static void entmod(Database db, Entity ent, DxfCode code, Object value)
        {
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {

                BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                acTrans.Commit();
            }
        }
        /// <summary>
        /// Metoda koja vraća zadnji objekat na current space.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static Entity entlast(Database db)
        {
            Entity ent;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                // EntLast gives the newest entity in the drawing. It is opened for read outside the
                // transaction, so it stays open after the transaction ends; the caller closes it
                // with Dispose.
                ent = (Entity)Autodesk.AutoCAD.Internal.Utils.EntLast().Open(OpenMode.ForRead);
                acTrans.Commit();
            }
            return ent;
        }
    }
}
