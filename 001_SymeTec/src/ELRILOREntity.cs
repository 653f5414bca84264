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
                // EntLast gives the newest entity in the drawing. The object is returned after its
                // transaction is committed and disposed, so callers should only read it or reopen
                // it by ObjectId.
                ent = (Entity)acTrans.GetObject(Autodesk.AutoCAD.Internal.Utils.EntLast(), OpenMode.ForWrite);
                acTrans.Commit();
            }
            return ent;
        }
    }
}
