using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace SymeTec
{
    // definiše glyph (same ikonice)
    public class ExtentsGlyph : Glyph
    {
        Point3d _pt;
        /// <summary>
        /// Stores the point where the snap marker sits, for use when the glyph is drawn.
        /// </summary>
        public override void SetLocation(Point3d point)
        {
            _pt = point;
        }
        protected override void SubViewportDraw(ViewportDraw vd)
        {
            // Converts the pixel size to drawing units at the marker. For example, 5 pixels at 10
            // pixels per unit gives 0.5 × 1.1 = 0.55 units.
            int size = CustomObjectSnapMode.GlyphSize;
            // get the current size of the glyph size in pixels
            var pixInSquare = vd.Viewport.GetNumPixelsInUnitSquare(_pt);
            // the "1.1" parameter below makes the glyph a little bit larger than just the osnap marker
            double sz = size / pixInSquare.Y * 1.1;
            // transform vectors and draw the glyph
            Matrix3d mt = vd.Viewport.EyeToWorldTransform;
            // The axes are taken into world space so the crossing lines follow the screen
            // directions of the current view; each line reaches sz to both sides of the marker.
            Vector3d xaxis = Vector3d.XAxis.TransformBy(mt);
            Vector3d yaxis = Vector3d.YAxis.TransformBy(mt);
            Point3d pt = _pt;
            vd.Geometry.Circle(pt,
                            0.75 * sz,
                            Vector3d.ZAxis);
            vd.Geometry.WorldLine(pt.Add(xaxis.MultiplyBy(-sz)), pt.Add(xaxis.MultiplyBy(sz)));
            vd.Geometry.WorldLine(pt.Add(yaxis.MultiplyBy(-sz)), pt.Add(yaxis.MultiplyBy(sz)));
        }
    }


    // definiše najbliže tačke za osnap
    public class ExtentsOsnapInfo
    {
        public void SnapInfoCurve(ObjectSnapContext context,
                         ObjectSnapInfo result)
        {
        }

        public void SnapInfoPolyline(ObjectSnapContext context,
                         ObjectSnapInfo result)
        {
            // Only polylines produce points. Any other picked object adds nothing.
            Polyline line = context.PickedObject as Polyline;
            if (line == null) return;
            // get extents
            var ext = line.GeometricExtents;
            // derive 8 snap points – corners and side midpoints of the extents
            Point3d ll = ext.MinPoint;
            // For extents (0,0)–(10,4), this gives lr (10,0), ul (0,4), mb (5,0), mr (10,2), mtop
            // (5,4) and ml (0,2).
            Point3d lr = new Point3d(ext.MaxPoint.X, ext.MinPoint.Y, 0);
            Point3d ur = ext.MaxPoint;
            Point3d ul = new Point3d(ext.MinPoint.X, ext.MaxPoint.Y, 0);
            Point3d mb = new Point3d(0.5 * (ext.MaxPoint.X + ext.MinPoint.X), ext.MinPoint.Y, 0);
            Point3d mr = new Point3d(ext.MaxPoint.X, 0.5 * (ext.MaxPoint.Y + ext.MinPoint.Y), 0);
            Point3d mtop = new Point3d(0.5 * (ext.MaxPoint.X + ext.MinPoint.X), ext.MaxPoint.Y, 0);
            Point3d ml = new Point3d(ext.MinPoint.X, 0.5 * (ext.MaxPoint.Y + ext.MinPoint.Y), 0);

            result.SnapPoints.Add(ll);
            result.SnapPoints.Add(ur);
            result.SnapPoints.Add(lr);
            result.SnapPoints.Add(ul);
            result.SnapPoints.Add(mb);
            result.SnapPoints.Add(mr);
            result.SnapPoints.Add(mtop);
            result.SnapPoints.Add(ml);
        }
    }
}
