// Stand-in for AutoCAD's geometry library (Autodesk.AutoCAD.Geometry): only the types and members
// that the plug-ins call, written from those callers. Not AutoCAD.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// DxfName in this stub gives the upper-cased type name for types not in the table, so DBText
    /// gives DBTEXT; AutoCAD gives TEXT.
    /// </summary>
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        /// <summary>The point of the plane with the plane coordinates pt.</summary>
        public Point3d(Plane plane, Point2d pt) : this()
        {
            Point3d p = plane.Origin.Add(plane.XAxis.MultiplyBy(pt.X)).Add(plane.YAxis.MultiplyBy(pt.Y));
            X = p.X; Y = p.Y; Z = p.Z;
        }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Point3d Add(Vector3d v) => new Point3d(X + v.X, Y + v.Y, Z + v.Z);
        public Vector3d GetVectorTo(Point3d p) => new Vector3d(p.X - X, p.Y - Y, p.Z - Z);
        public double DistanceTo(Point3d p) => GetVectorTo(p).Length;
        public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1).ToPoint();
        /// <summary>The plane coordinates of the point's projection onto the plane.</summary>
        public Point2d Convert2d(Plane plane)
        {
            Vector3d d = plane.Origin.GetVectorTo(this);
            return new Point2d(d.DotProduct(plane.XAxis), d.DotProduct(plane.YAxis));
        }
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d MultiplyBy(double f) => new Vector3d(X * f, Y * f, Z * f);
        internal double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        internal Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        internal Vector3d GetNormal() => MultiplyBy(1 / Length);
        public Vector3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 0);
        /// <summary>Rotates counterclockwise by angle (radians) about axis (Rodrigues' formula).</summary>
        public Vector3d RotateBy(double angle, Vector3d axis)
        {
            Vector3d k = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            Vector3d kxv = k.CrossProduct(this);
            double kv = k.DotProduct(this) * (1 - c);
            return new Vector3d(X * c + kxv.X * s + k.X * kv, Y * c + kxv.Y * s + k.Y * kv, Z * c + kxv.Z * s + k.Z * kv);
        }
        internal Point3d ToPoint() => new Point3d(X, Y, Z);
    }

    /// <summary>A 4×4 transformation, row-major.</summary>
    public struct Matrix3d
    {
        private readonly double[] m;
        private Matrix3d(double[] values) { m = (double[])values.Clone(); }
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        internal Vector3d Apply(double x, double y, double z, double w)
        {
            double[] a = m ?? Identity.m;
            return new Vector3d(a[0] * x + a[1] * y + a[2] * z + a[3] * w,
                                a[4] * x + a[5] * y + a[6] * z + a[7] * w,
                                a[8] * x + a[9] * y + a[10] * z + a[11] * w);
        }
    }

    /// <summary>The plane a·x + b·y + c·z + d = 0, with axes chosen as AutoCAD's arbitrary axis rule does.</summary>
    public class Plane
    {
        public Plane(double a, double b, double c, double d)
        {
            Normal = new Vector3d(a, b, c).GetNormal();
            double len = new Vector3d(a, b, c).Length;
            Origin = new Point3d(0, 0, 0).Add(Normal.MultiplyBy(-d / len));
            XAxis = (Math.Abs(Normal.X) < 1 / 64.0 && Math.Abs(Normal.Y) < 1 / 64.0 ? Vector3d.YAxis : Vector3d.ZAxis).CrossProduct(Normal).GetNormal();
            YAxis = Normal.CrossProduct(XAxis);
        }
        public Vector3d Normal { get; }
        internal Point3d Origin { get; }
        internal Vector3d XAxis { get; }
        internal Vector3d YAxis { get; }
    }

    public abstract class LinearEntity3d
    {
        internal Point3d Start;
        internal Point3d End;
        internal bool Bounded;
        protected LinearEntity3d(Point3d p1, Point3d p2, bool bounded) { Start = p1; End = p2; Bounded = bounded; }

        /// <summary>The point where the two meet, or null where they are parallel, skew or, for
        /// segments, don't reach each other.</summary>
        public Point3d[] IntersectWith(LinearEntity3d other)
        {
            const double tol = 1e-9;
            Vector3d u = Start.GetVectorTo(End), v = other.Start.GetVectorTo(other.End), w = other.Start.GetVectorTo(Start);
            double a = u.DotProduct(u), b = u.DotProduct(v), c = v.DotProduct(v), d = u.DotProduct(w), e = v.DotProduct(w);
            double den = a * c - b * b;
            if (Math.Abs(den) <= tol * a * c) return null;
            double s = (b * e - c * d) / den, t = (a * e - b * d) / den;
            if (Bounded && (s < -tol || s > 1 + tol)) return null;
            if (other.Bounded && (t < -tol || t > 1 + tol)) return null;
            Point3d p = Start.Add(u.MultiplyBy(s)), q = other.Start.Add(v.MultiplyBy(t));
            if (p.DistanceTo(q) > 1e-6 * Math.Max(1, Math.Sqrt(a) + Math.Sqrt(c))) return null;
            return new[] { p };
        }
    }

    public class Line3d : LinearEntity3d
    {
        public Line3d(Point3d p1, Point3d p2) : base(p1, p2, false) { }
    }

    public class LineSegment3d : LinearEntity3d
    {
        public LineSegment3d(Point3d p1, Point3d p2) : base(p1, p2, true) { }
    }

    public class Point3dCollection : List<Point3d> { }

    public class IntegerCollection : List<int> { }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
    }
}
