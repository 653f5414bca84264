using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using System;

namespace SymeTec
{
    /// <summary>
    /// Static helpers for stations, plan geometry and angles; angles are radians measured
    /// counterclockwise from east.
    /// </summary>
    public static class CsUtil
    {


        #region Operatori
        /// <summary>
        /// Projects pt onto the infinite line through p1 and p2: it intersects that line with a
        /// perpendicular through pt. p1 equal to p2 leaves no direction, and the null result then
        /// throws at Value.
        /// </summary>
        public static Point3d ClosestPoint(this Point3d pt, Point3d p1, Point3d p2)
        {
            // Both lines are flattened to Z = 0, so the returned point always has Z = 0 whatever
            // the input elevations.
            return inters2d(p1, p2, pt, pt.Add(p1.GetVectorTo(p2).RotateBy(Math.PI / 2, Vector3d.ZAxis)), false).Value;
        }


        #endregion
        public struct rezgrupa
        {
            public bool tf;
            public Point2d pt;
        }
        #region Pomocne funkcije
        /// <summary>
        /// Funkcija pretvara realni geodetski broj u CG STATION (raspon 0+0000.0000 do 0+3800.0000)
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        public static string realtostat(double station, int numdec)
        {
            string str = "";
            for (int i = 0; i < numdec; i++)
            {
                str = str + "0";
            }
            // numdec zeros give a format such as {0:000.00} for numdec = 2; the integer part is
            // always padded to three digits.
            str = "{0:000." + str + "}";
            // Example: 1714060.81 with numdec 2 gives "1714+060.81". The station is rounded to
            // numdec first, so 1999.9996 with numdec 3 gives "2+000.000". The thousands come from
            // Floor and the rest from %, so a negative station gives a negative remainder after
            // the plus.
            station = Math.Round(station, numdec, MidpointRounding.AwayFromZero);
            return $"{Math.Floor(station / 1000)}" + "+" + string.Format(str, station % 1000);
        }
        /// <summary>
        /// Funkcija koja pretvara CG STATION u realni geodetski broj 1714 + 60.81 = 1714060.81
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        public static double stattoreal(string station)
        {
            // Everything before the last plus is the thousands count; a string without a plus
            // makes LastIndexOf return -1 and Substring throws.
            double x = double.Parse(station.Substring(0, station.LastIndexOf("+"))) * 1000;
            int ind = station.LastIndexOf("+");
            // The parsed part starts at the plus sign itself, so "+060.81" is read as positive
            // 60.81. Parsing uses the current culture's decimal separator.
            x += double.Parse(station.Substring(ind));
            return x;
        }
        /// <summary>
        /// Funkcija koja deli x sa y, a deljenje nulom zamenjuje deljenjem sa 1E-12
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double cecsdivide(double x, double y)
        {
            // Only an exact zero is replaced; a tiny nonzero y still gives a huge quotient, and 0
            // / 0 gives 0.
            if (y == 0) y = 1E-12;
            return x / y;
        }

        public static Point2d flatpt(Point3d p)
        {
            return new Point2d(p.X, p.Y);
        }
        public static Point3d pt3d(Point2d p)
        {
            return new Point3d(p.X, p.Y, 0);
        }
        public static double distance(Point3d p1, Point3d p2, bool spatial)
        {
            if (!spatial) return Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
            else return Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y) + (p2.Z - p1.Z) * (p2.Z - p1.Z));

        }
        public static double distance(Point2d p1, Point2d p2)
        {
            return Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));

        }
        public static double grade3d(Point3d p1, Point3d p2)
        {
            // Rise over horizontal run; equal X and Y give division by zero and so an infinite or
            // NaN result.
            return (p2.Z - p1.Z) / distance(p1, p2, false);
        }
        /// <summary>
        /// Funkcija koja daje gradijent na osnovu redosleda funkcije, da li u odnosu na horizontalu sa leve ili desne strane.
        /// Bitan je redosled unosa tacaka. S leva p1 = trenutna (space), p2 = prethodna (last pt); S desna p1 = prethodna(last pt), p2 = trenutna (space)
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static double grade(Point3d p1, Point3d p2, bool right = false)
        {
            double tmpdbl;
            // A vertical segment gets a signed slope of 999999999 in place of infinity; coincident
            // points give 0.
            if (p2.X - p1.X == 0)
            {
                if (p2.Y - p1.Y == 0) tmpdbl = 0;
                else tmpdbl = Math.Sign(p2.Y - p1.Y) * 999999999;
            }
            else tmpdbl = (p2.Y - p1.Y) / (p2.X - p1.X);
            if (right)
            {
                // With right set, a segment running toward smaller X has its sign flipped, so the
                // slope reads as seen from the right-hand horizontal.
                if ((p2.X - p1.X) < 0) tmpdbl *= -1;
            }
            return tmpdbl;
        }
        public static double grade(Point2d p1, Point2d p2)
        {
            double tmpdbl;
            if (p2.X - p1.X == 0)
            {
                if (p2.Y - p1.Y == 0) tmpdbl = 0;
                else tmpdbl = Math.Sign(p2.Y - p1.Y) * 999999999;
            }
            else tmpdbl = (p2.Y - p1.Y) / (p2.X - p1.X);
            return tmpdbl;
        }
        public static Point2d mid(Point2d p1, Point2d p2)
        {
            return new Point2d(0.5 * (p2.X + p1.X), 0.5 * (p2.Y + p1.Y));
        }
        public static Point3d mid(Point3d p1, Point3d p2)
        {
            return new Point3d(0.5 * (p2.X + p1.X), 0.5 * (p2.Y + p1.Y), 0.5 * (p2.Z + p1.Z));
        }
        public static Point2d mid2d(Point3d p1, Point3d p2)
        {
            return new Point2d(0.5 * (p2.X + p1.X), 0.5 * (p2.Y + p1.Y));
        }
        public static Point3d mid(Autodesk.AutoCAD.DatabaseServices.Line line)
        {
            Point3d p1 = line.StartPoint;
            Point3d p2 = line.EndPoint;
            return new Point3d(0.5 * (p2.X + p1.X), 0.5 * (p2.Y + p1.Y), 0.5 * (p2.Z + p1.Z));
        }
        public static Point2d polar(Point2d p, double angle, double distance)
        {
            return new Point2d(p.X + distance * Math.Cos(angle), p.Y + distance * Math.Sin(angle));
        }
        public static Point2d polar(Point3d p, double angle, double distance)
        {
            return new Point2d(p.X + distance * Math.Cos(angle), p.Y + distance * Math.Sin(angle));
        }
        public static Point3d polar(Point3d p, Vector3d vector, double distance)
        {
            // The direction is normalised first, so distance is the true length moved; a zero
            // vector gives NaN coordinates.
            vector = new Vector3d(vector.X / vector.Length, vector.Y / vector.Length, vector.Z / vector.Length);
            return new Point3d(p.X + distance * vector.X, p.Y + distance * vector.Y, p.Z + distance * vector.Z);
        }
        // Vraca tacnu vrednost ugla od p1 ka p2. Istocni pravac se vrednuje kao 0 + 2 * k * pi 
        public static double angle(Point2d p1, Point2d p2)
        {
            // The quotient may be infinite or NaN when dx is 0; those cases are caught by the axis
            // branches below, so the result is always in [0, 2π). Coincident points return 0.
            double ugao = Math.Atan(Math.Abs((p2.Y - p1.Y) / (p2.X - p1.X)));
            if (p2.Y - p1.Y > 0 && p2.X - p1.X > 0) return ugao;//1. kv
            else if (p2.Y - p1.Y > 0 && p2.X - p1.X < 0) return Math.PI - ugao;//2.kv
            else if (p2.Y - p1.Y < 0 && p2.X - p1.X < 0) return Math.PI + ugao;//3. kv
            else if (p2.Y - p1.Y < 0 && p2.X - p1.X > 0) return 2 * Math.PI - ugao;//4.kv
            else if ((p2.Y - p1.Y) == 0 && p2.X - p1.X > 0) return 0;//E
            else if ((p2.Y - p1.Y) == 0 && p2.X - p1.X < 0) return Math.PI;//W
            else if (p2.Y - p1.Y > 0 && (p2.X - p1.X) == 0) return Math.PI / 2;//N
            else if (p2.Y - p1.Y < 0 && (p2.X - p1.X) == 0) return 3 * Math.PI / 2;//S
            else if (p2.Y - p1.Y == 0 && p2.X - p1.X == 0) return 0;
            else return ugao;
        }
        //3d verzija
        // Vraca tacnu vrednost ugla od p1 ka p2. Istocni pravac se vrednuje kao 0 + 2 * k * pi 
        public static double angle(Point3d p1, Point3d p2)
        {
            double ugao = Math.Atan(Math.Abs((p2.Y - p1.Y) / (p2.X - p1.X)));
            if (p2.Y - p1.Y > 0 && p2.X - p1.X > 0) return ugao;//1. kv
            else if (p2.Y - p1.Y > 0 && p2.X - p1.X < 0) return Math.PI - ugao;//2.kv
            else if (p2.Y - p1.Y < 0 && p2.X - p1.X < 0) return Math.PI + ugao;//3. kv
            else if (p2.Y - p1.Y < 0 && p2.X - p1.X > 0) return 2 * Math.PI - ugao;//4.kv
            else if ((p2.Y - p1.Y) == 0 && p2.X - p1.X > 0) return 0;//E
            else if ((p2.Y - p1.Y) == 0 && p2.X - p1.X < 0) return Math.PI;//W
            else if (p2.Y - p1.Y > 0 && (p2.X - p1.X) == 0) return Math.PI / 2;//N
            else if (p2.Y - p1.Y < 0 && (p2.X - p1.X) == 0) return 3 * Math.PI / 2;//S
            else if (p2.Y - p1.Y == 0 && p2.X - p1.X == 0) return 0;
            else return ugao;
        }
        public static Point3d? inters(Point3d p1, Point3d p2, Point3d p3, Point3d p4, bool onSeg)
        {
            Point3d[] pts;
            Autodesk.AutoCAD.Geometry.LinearEntity3d l1, l2;
            if (onSeg)
            {
                l1 = new LineSegment3d(p1, p2);
                l2 = new LineSegment3d(p3, p4);
            }
            else
            {
                l1 = new Line3d(p1, p2);
                l2 = new Line3d(p3, p4);
            }
            pts = l1.IntersectWith(l2);
            // Only the first intersection is used; parallel or non-meeting lines give null.
            if (pts != null) return pts[0];
            else return null;
        }
        /// <summary>
        /// 2d verzija
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="onSeg"></param>
        /// <returns></returns>
        public static Point3d? inters2d(Point3d p1, Point3d p2, Point3d p3, Point3d p4, bool onSeg)
        {
            Point3d[] pts;
            Autodesk.AutoCAD.Geometry.LinearEntity3d l1, l2;
            if (onSeg)
            {
                l1 = new LineSegment3d(new Point3d(p1.X, p1.Y, 0), new Point3d(p2.X, p2.Y, 0));
                l2 = new LineSegment3d(new Point3d(p3.X, p3.Y, 0), new Point3d(p4.X, p4.Y, 0));
            }
            else
            {
                l1 = new Line3d(new Point3d(p1.X, p1.Y, 0), new Point3d(p2.X, p2.Y, 0));
                l2 = new Line3d(new Point3d(p3.X, p3.Y, 0), new Point3d(p4.X, p4.Y, 0));
            }
            pts = l1.IntersectWith(l2);
            // Null when the flattened lines are parallel or, with onSeg, the segments do not meet.
            return pts != null ? pts[0] : default(Point3d?);
        }
        /// <summary>
        /// Provera suprotnosti kazaljke na satu (= 1), inače tačka je sa leve strane (= -1)
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static short LevoDesno(Point3d p1, Point3d p2, Point3d p)
        {
            double alfa = angle(p1, p2);
            double beta = angle(p1, p);

            // The normalised turn from the line direction to the point lies in [0, 2π), and under
            // π means counterclockwise, so -1 is left. A point on the line forward gives -1, and
            // one behind the start gives 1.
            if (NormalizeAngle(beta - alfa) < Math.PI) return -1; //L
            else return 1; //D
        }

        public static double skralfa(double ugao)
        {

            // Folds an angle beyond ±π to its shorter equivalent of opposite sign, e.g. 3π/2
            // becomes -π/2.
            if (Math.Abs(ugao) >= Math.PI)
            {
                double rugao = 2 * Math.PI - Math.Abs(ugao);
                if (ugao > 0) return -1.0 * rugao; //Levo u negativnom
                else return rugao; //Desno u pozitivnom
            }
            else return ugao;
        }
        //Provera da li la levo (vraca -1), ili desno (vraca 1)
        public static short LevoDesno(Point2d start, Point2d end, Point2d p)
        {
            double alfa = angle(start, end);
            double beta = angle(start, p);

            double x = NormalizeAngle(beta - alfa);
            // Same rule as the 3D overload: under π counterclockwise means left, -1.
            if (x < Math.PI) return -1; //L

            else return 1; //D
        }

        public static double NormalizeAngle(double angle)
        {
            // Corrects only one full turn; input should lie within (-2π, 4π) for the result to
            // land in [0, 2π].
            if (angle < 0) return 2 * Math.PI + angle;
            else if (angle > 2 * Math.PI) return angle - 2 * Math.PI;
            else return angle;

        }
        //Vraca velicinu razlike izmedju pocetnog i krajnjeg ugla
        public static double DeltaAngle(double angle)
        {
            // Negative input is returned as its absolute value without folding, so -3π/2 stays
            // 3π/2.
            if (angle < 0) return Math.Abs(angle);
            else if (angle > Math.PI) return 2 * Math.PI - angle;
            else return angle;
        }

        public static double[] DegToDMS(double angle)
        {
            double razd = Math.Floor(angle);
            // Example: 12.5125 degrees gives 12, 30 and 45 seconds. Negative angles floor
            // downward, so -0.5 gives -1, 30, 0.
            double minuti = Math.Floor(60 * (angle - razd));
            double sekunde = 60 * (60 * (angle - razd) - minuti);
            return new double[] { razd, minuti, sekunde };
        }

        public static double DMSToDeg(int d, int m, double s)
        {
            // Dividing by 60.0 keeps integer minutes from truncating to zero.
            return d + m / 60.0 + s / 3600;
        }
        #endregion
    }
}
