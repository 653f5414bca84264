/*
 * A mutable point that holds X, Y and Z doubles. It is built from coordinates or from an AutoCAD
 * Point2d or Point3d, and Z is set to 0 when only two values are given. Adding or subtracting two
 * of these gives a Vector3d, computed component by component. Implicit conversions let an instance
 * be passed wherever a Point2d, Point3d, Vector2d or Vector3d is expected.
 */
using Autodesk.AutoCAD.Geometry;

namespace SymeTec
{
    #region Klasa opt
    public class CECSpt
    {
        #region Overload operatora
        //Operatori

        private double x;
        private double y;
        private double z;
        public double X { get => x; set => x = value; }
        public double Y { get => y; set => y = value; }
        public double Z { get => z; set => z = value; }

        public CECSpt(double X, double Y, double Z)
        {
            x = X;y = Y;z = Z;
        }
        public CECSpt(double X, double Y)
        {
            x = X;y = Y; z = 0;
        }
        public CECSpt()
        {
            z = y = x = 0;
        }
        public CECSpt(Point2d pt)
        {
            x = pt.X; y = pt.Y;z = 0;
        }
        public CECSpt(Point3d pt)
        {
            x = pt.X; y = pt.Y;z = pt.Z;
        }

        /// <summary>
        /// The result is a Vector3d, not a CECSpt; for example (1,2,3) + (4,5,6) gives (5,7,9).
        /// </summary>
        public static Vector3d operator +(CECSpt pt1, CECSpt pt2)
        {
            return new Vector3d(pt1.X + pt2.X, pt1.Y + pt2.Y, pt1.Z + pt2.Z);
        }
        /// <summary>
        /// Gives the vector from pt2 to pt1: (4,5,6) - (1,2,3) gives (3,3,3).
        /// </summary>
        public static Vector3d operator -(CECSpt pt1, CECSpt pt2)
        {
            return new Vector3d(pt1.X - pt2.X, pt1.Y - pt2.Y, pt1.Z - pt2.Z);
        }

        //Operatori pretvaranja
        public static implicit operator Point2d(CECSpt pt) => new Point2d(pt.X, pt.Y);
        public static implicit operator Point3d(CECSpt pt) => new Point3d(pt.X, pt.Y, pt.Z);
        /// <summary>
        /// The 2d conversions drop Z, so (1,2,5) becomes (1,2).
        /// </summary>
        public static implicit operator Vector2d(CECSpt pt) => new Vector2d(pt.X, pt.Y);
        public static implicit operator Vector3d(CECSpt pt) => new Vector3d(pt.X, pt.Y, pt.Z);
        #endregion

    }
    #endregion

}
