// Stand-in for AutoCAD's graphics interface (Autodesk.AutoCAD.GraphicsInterface). There is no
// screen: a viewport draw writes what it draws to the command line. Only what the plug-ins call.
// Not AutoCAD.
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable : RXObject
    {
        protected internal virtual void SubViewportDraw(ViewportDraw vd) { }
    }

    public abstract class Glyph : Drawable
    {
        public abstract void SetLocation(Point3d point);
    }

    public class ViewportDraw
    {
        public Viewport Viewport { get; } = new Viewport();
        public ViewportGeometry Geometry { get; } = new ViewportGeometry();
    }

    /// <summary>A plan view at a fixed scale; the snap aperture is given in its pixels.</summary>
    public class Viewport
    {
        internal const double PixelsPerUnit = 10;
        internal const double Aperture = 10;
        public Point2d GetNumPixelsInUnitSquare(Point3d point) => new Point2d(PixelsPerUnit, PixelsPerUnit);
        public Matrix3d EyeToWorldTransform => Matrix3d.Identity;
    }

    public class ViewportGeometry
    {
        public bool Circle(Point3d center, double radius, Vector3d normal)
        {
            Console.Out.Write("\nCIRCLE {0} r={1}", center, radius);
            return true;
        }

        public bool WorldLine(Point3d startPoint, Point3d endPoint)
        {
            Console.Out.Write("\nLINE {0} {1}", startPoint, endPoint);
            return true;
        }
    }

    public enum TransientDrawingMode { Main, Highlight }

    public class TransientManager
    {
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers) => true;
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers) => true;
    }
}
