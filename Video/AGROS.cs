using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Drawing.Imaging;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Windows.Forms;
// this class contains all operations needed to transform BESSEL GRS80 to WGS84

namespace Video
{
    /// <summary>
    /// Converts between GRS80/WGS84 latitude-longitude-height and the Bessel-based Gauss-Krüger
    /// grid of zone 7 (central meridian 21°). Each direction goes from geographic to geocentric
    /// XYZ, then through a seven-parameter Helmert shift, then to geographic on the other
    /// ellipsoid, and finally to grid or degrees.
    /// </summary>
    public static class AGROS
    {
        /// <summary>
        /// Helmert parameters from GRS80 to Bessel: translations in metres, rotations in
        /// arcseconds, scale in parts per million. X1Y1Z1_X2Y2Z2 expects exactly these units.
        /// </summary>
        static double Tx_E_7 = -577.87531;
        static double Ty_E_7 = -165.26647;
        static double Tz_E_7 = -391.17280;
        static double Ex_E_7 = -4.91444; //  sekundi
        static double Ey_E_7 = 0.94760; //  sekundi
        static double Ez_E_7 = 13.05095; //  sekundi
        static double r_E_7 = -7.78668;

        /// <summary>
        /// Reverse set, Bessel to GRS80, used by Invert. It is its own set, not the negated forward
        /// one (the last digits differ), so each set must stay paired with its direction.
        /// </summary>
        static double Tx_7_E = 577.88891;
        static double Ty_7_E = 165.22205;
        static double Tz_7_E = 391.18289;
        static double Ex_7_E = 4.91450; //  sekundi
        static double Ey_7_E = -0.94729; //  sekundi
        static double Ez_7_E = -13.05098; //  sekundi
        static double r_7_E = 7.78664;







        /// <summary>
        /// Input is latitude and longitude in degrees plus height in metres, on GRS80. Output order
        /// is easting, northing, then the Bessel ellipsoidal height.
        /// </summary>
        public static double[] Konvert(double[] koordinate) //  lat   lon  h
        {
            double latit = koordinate[0] * Math.PI / 180;
            double longit = koordinate[1] * Math.PI / 180;

            double[] xyz = BLh2XYZ(latit, longit, koordinate[2]);

            double X = xyz[0];
            double Y = xyz[1];
            double Z = xyz[2];

            xyz = X1Y1Z1_X2Y2Z2(X, Y, Z, Tx_E_7, Ty_E_7, Tz_E_7, Ex_E_7, Ey_E_7, Ez_E_7, r_E_7);
            X = xyz[0];
            Y = xyz[1];
            Z = xyz[2];

            xyz = XYZ_BLh(X, Y, Z);
            X = xyz[0];
            Y = xyz[1];
            Z = xyz[2];
            double h = Z;

            // BL_xyDKS takes radians and returns northing at index 0 and easting at index 1, hence
            // the swap on return.
            xyz = BL_xyDKS(X, Y);
            X = xyz[0];
            Y = xyz[1];
            Z = xyz[2];

            return new double[] { Y, X, h }; //  easting,northing,elevation
        }
        /// <summary>
        /// Geodetic to geocentric on GRS80; angles in radians, height in metres above the
        /// ellipsoid. N is the prime vertical radius written as a²/(b·√(1+e'²cos²φ)), equal to
        /// a/√(1−e²sin²φ); at the equator N = a = 6378137.
        /// </summary>
        public static double[] BLh2XYZ(double latit, double longit, double hgk)
        {
            double[] xyz = new double[3];

            double a = 0;
            double b = 0;

            a = 6378137; //  grs80 os
            b = 6356752.31425; //grs80

            double x, y, z;

            // epsilon is the first eccentricity squared and e_2ks the second squared; z needs
            // (1−e²)·N, not N.
            double epsilon = (a - b) * (a + b) / a / a; //  ekscentricnost prvi elipsoida
            double e_2ks = (a - b) * (a + b) / b / b; //  ekscentricnost drugi elipsoida
            double cvadrat = e_2ks * Math.Cos(latit) * Math.Cos(latit);
            double N = a * a / (b * Math.Sqrt(1 + cvadrat));

            x = (N + hgk) * Math.Cos(latit) * Math.Cos(longit);
            y = (N + hgk) * Math.Cos(latit) * Math.Sin(longit);
            z = ((1 - epsilon) * N + hgk) * Math.Sin(latit);

            xyz[0] = x;
            xyz[1] = y;
            xyz[2] = z;

            return xyz;

        }

        /// <summary>
        /// Full seven-parameter similarity transform, X2 = T + (1+m)·R·X1. R is built exactly from
        /// sines and cosines, not in small-angle form, so the signs of ex, ey, ez must follow the
        /// convention of the parameter sets above.
        /// </summary>
        public static double[] X1Y1Z1_X2Y2Z2(double X1, double Y1, double Z1, double tx, double ty, double tz, double ex, double ey, double ez, double rm)
        {
            double[] XYZ2 = new double[3];

            // 206264.806… is arcseconds per radian; 13.05095″ becomes about 6.327e-5 rad.
            ex = ex / 206264.80624709636;
            ey = ey / 206264.80624709636;
            ez = ez / 206264.80624709636;

            // Scale from ppm to a factor: −7.78668 gives 0.99999221332.
            rm = rm / 1000000 + 1; // ovo u delovima na milion

            double m11, m12, m13, m21, m22, m23, m31, m32, m33, X2, Y2, Z2;
            m11 = Math.Cos(ey) * Math.Cos(ez);
            m12 = Math.Sin(ex) * Math.Sin(ey) * Math.Cos(ez) - Math.Cos(ex) * Math.Sin(ez);
            m13 = Math.Cos(ex) * Math.Sin(ey) * Math.Cos(ez) + Math.Sin(ex) * Math.Sin(ez);
            m21 = Math.Cos(ey) * Math.Sin(ez);
            m22 = Math.Sin(ex) * Math.Sin(ey) * Math.Sin(ez) + Math.Cos(ex) * Math.Cos(ez);
            m23 = Math.Cos(ex) * Math.Sin(ey) * Math.Sin(ez) - Math.Sin(ex) * Math.Cos(ez);
            m31 = -Math.Sin(ey);
            m32 = Math.Sin(ex) * Math.Cos(ey);
            m33 = Math.Cos(ex) * Math.Cos(ey);

            X2 = tx + rm * (m11 * X1 + m12 * Y1 + m13 * Z1);
            Y2 = ty + rm * (m21 * X1 + m22 * Y1 + m23 * Z1);
            Z2 = tz + rm * (m31 * X1 + m32 * Y1 + m33 * Z1);

            XYZ2[0] = X2;
            XYZ2[1] = Y2;
            XYZ2[2] = Z2;

            return XYZ2;

        }

        /// <summary>
        /// Geocentric to geodetic on Bessel by Bowring's closed-form formula, with no iteration; v
        /// is the parametric latitude. Returns latitude and longitude in radians and ellipsoidal
        /// height in metres.
        /// </summary>
        public static double[] XYZ_BLh(double X, double Y, double Z)
        {
            double[] BLh = new double[3];
            double a, b, p, q, r, l, h, v, U;
            a = 6377397.155; //bessel a
            b = 6356078.963; //bessel b

            p = (a - b) * (a + b) / a / a; //prvi ekscentricitet na kvadrat
            q = (a - b) * (a + b) / b / b; //drugi ekscentricitet na kvadrat

            r = Math.Sqrt(X * X + Y * Y);
            v = Math.Atan(Z * a / r / b);

            double S, K;
            S = Math.Sin(v);
            K = Math.Cos(v);
            U = Math.Atan((Z + q * b * S * S * S) / (r - p * a * K * K * K));

            double UU, N;
            UU = Math.Cos(U);
            N = q * UU * UU;
            N = a * a / (b * Math.Sqrt(1 + N));

            BLh[0] = U; //lat u radianima
            // Math.Atan returns only −π/2..π/2, so this longitude is right only where X > 0, that
            // is for longitudes between −90° and 90°.
            l = Math.Atan(Y / X); //lon u radianima
            BLh[1] = l; //
            h = r / Math.Cos(U) - N; //elipsoidna visina
            BLh[2] = h;

            return BLh;

        }

        /// <summary>
        /// Bessel geodetic (radians) to the zone 7 Gauss-Krüger grid by series in the longitude
        /// difference. Northing goes to index 0, easting to index 1; index 2 stays 0.
        /// </summary>
        public static double[] BL_xyDKS(double fi, double la)
        {
            double[] TM = new double[3];

            double p, s2, e2;

            double srm = 7; // zona
            double a, b, e, k, e_2ks;
            double lambda0, lambda;
            double N, psi, dly, f;

            //  u radianima
            lambda0 = (srm) * 3 * Math.PI / 180;
            // lambda0 is zone × 3°, so zone 7 gives 21° (0.36652 rad). yxDKS_BL hard-codes the
            // same 21°, and the two must change together.
            lambda = la - lambda0;

            k = 0.9999;
            a = 6377397.155;
            b = 6356078.96325;
            // Here e and e_2ks are the eccentricities themselves, not squared as in BLh2XYZ; the
            // series below are written in powers of e.
            e = Math.Sqrt((a * a - b * b) / (a * a)); //prvi ekscentricitet elipsoida
            e_2ks = Math.Sqrt((a * a - b * b) / (b * b)); //drugi ekscentricitet elipsoida
            e2 = e_2ks;

            // Coefficients of the meridian arc series; do1 is the arc length from the equator to
            // latitude psi.
            p = 1 + 3.0 / 4 * e * e + 45.0 / 64 * e * e * e * e + 175.0 / 256 * e * e * e * e * e * e + 11025.0 / 16384 * e * e * e * e * e * e * e * e +
            43659.0 / 65536 * e * e * e * e * e * e * e * e * e * e;

            s2 = 3.0 / 4 * e * e + 15.0 / 16 * e * e * e * e + 525.0 / 512 * e * e * e * e * e * e + 2205.0 / 2048 * e * e * e * e * e * e * e * e + 72765.0 / 65536 * e * e * e * e * e * e * e * e * e * e;

            double s4 = 15.0 / 64 * e * e * e * e + 105.0 / 256 * e * e * e * e * e * e + 2205.0 / 4096 * e * e * e * e * e * e * e * e + 10395.0 / 16384 * e * e * e * e * e * e * e * e * e * e;

            double s6 = 35.0 / 512 * e * e * e * e * e * e + 315.0 / 2048 * e * e * e * e * e * e * e * e + 31185.0 / 131072 * e * e * e * e * e * e * e * e * e * e;

            //M
            psi = fi;

            double do1 = a * (1 - e * e) * (p * psi - s2 / 2 * Math.Sin(2 * psi) + s4 / 4 * Math.Sin(4 * psi) - s6 / 6 * Math.Sin(6 * psi));

            dly = Math.Tan(psi);
            // f is η = e'·cosφ and dly is t = tanφ, as used by the expansion terms below.
            f = e2 * Math.Cos(psi);
            double k1 = 1 - e * e * (Math.Sin(psi) * Math.Sin(psi));
            N = a / Math.Sqrt(k1);

            double N2 = N * Math.Cos(psi);
            double N3 = N * (Math.Cos(psi) * Math.Cos(psi) * Math.Cos(psi)) * (1 - dly * dly + f * f) / 6;
            double N4 = N * (Math.Cos(psi) * Math.Cos(psi) * Math.Cos(psi) * Math.Cos(psi) * Math.Cos(psi) * (5 - 18 * dly * dly + dly * dly * dly * dly + 14 * f * f - 58 * (dly * dly) * (f * f)) / 120);

            double M2 = N * Math.Sin(psi) * Math.Cos(psi) / 2;
            double M3 = N * Math.Sin(psi) * (Math.Cos(psi) * Math.Cos(psi) * Math.Cos(psi)) * (5 - dly * dly + 9 * f * f + 4 * f * f * f * f) / 24;
            double M4 = N * Math.Sin(psi) * (Math.Cos(psi) * Math.Cos(psi) * Math.Cos(psi) * Math.Cos(psi) * Math.Cos(psi)) * (61 - 58 * dly * dly + dly * dly * dly * dly) / 720;

            //konacno
            p = N2 * lambda + N3 * lambda * lambda * lambda + N4 * lambda * lambda * lambda * lambda * lambda;
            s2 = do1 + M2 * lambda * lambda + M3 * lambda * lambda * lambda * lambda + M4 * lambda * lambda * lambda * lambda * lambda * lambda;
            // Grid scale 0.9999 on the central meridian.
            double lt = s2 * k;
            // False easting is 500000 plus zone × 1,000,000. A point on the central meridian has p
            // = 0 and gets easting 7,500,000 exactly.
            double dr = p * k + 500000 + srm * 1000000;

            TM[0] = lt;//
            TM[1] = dr;//
            return TM;
        }

        /// <summary>
        /// Inverse of Konvert. Input is easting, northing and height; output is latitude and
        /// longitude in degrees plus GRS80 ellipsoidal height. The input height is taken as Bessel
        /// ellipsoidal height.
        /// </summary>
        public static double[] Invert(double[] koordinate)//  easting   northing  h
        {
            double Y = koordinate[0];
            double X = koordinate[1];
            // yxDKS_BL takes northing first and returns latitude at index 1 and longitude at index
            // 2; index 0 is unused.
            double[] pr = yxDKS_BL(X, Y);
            double latit = pr[1]; //
            double longit = pr[2];

            pr = BLh2XYZbessel(latit, longit, koordinate[2]);
            double x = pr[0];
            double y = pr[1];
            double z = pr[2];

            pr = X1Y1Z1_X2Y2Z2(x, y, z, Tx_7_E, Ty_7_E, Tz_7_E, Ex_7_E, Ey_7_E, Ez_7_E, r_7_E);
            x = pr[0];
            y = pr[1];
            z = pr[2];

            pr = XYZ_BLhgrs80(x, y, z);//

            double lat = pr[0] * 180 / Math.PI;
            double lon = pr[1] * 180 / Math.PI;
            double h = pr[2];

            return new double[] { lat, lon, h }; //

        }

        /// <summary>
        /// Zone 7 grid to Bessel geodetic in radians; X is northing, Y easting. Scale 0.9999, false
        /// easting 7,500,000 and the 21° meridian must match BL_xyDKS.
        /// </summary>
        public static double[] yxDKS_BL(double X, double Y)
        {

            double[] BL = new double[3];

            double a = 6377397.155;
            double b = 6356078.96325;
            double srm = 21;//  srednji meridijan
            double lambda0 = (srm) * Math.PI / 180;

            double e = Math.Sqrt((a * a - b * b) / (a * a));
            double e_2ks = Math.Sqrt((a * a - b * b) / (b * b));
            double e2 = e_2ks;

            double p = 1 + 3.0 / 4 * e * e + 45.0 / 64 * e * e * e * e + 175.0 / 256 * e * e * e * e * e * e + 11025.0 / 16384 * e * e * e * e * e * e * e * e +
            43659.0 / 65536 * e * e * e * e * e * e * e * e * e * e;

            double s2 = 3.0 / 4 * e * e + 15.0 / 16 * e * e * e * e + 525.0 / 512 * e * e * e * e * e * e + 2205.0 / 2048 * e * e * e * e * e * e * e * e + 72765.0 / 65536 * e * e * e * e * e * e * e * e * e * e;

            double s4 = 15.0 / 64 * e * e * e * e + 105.0 / 256 * e * e * e * e * e * e + 2205.0 / 4096 * e * e * e * e * e * e * e * e + 10395.0 / 16384 * e * e * e * e * e * e * e * e * e * e;

            double s6 = 35.0 / 512 * e * e * e * e * e * e + 315.0 / 2048 * e * e * e * e * e * e * e * e + 31185.0 / 131072 * e * e * e * e * e * e * e * e * e * e;

            double f = X / 0.9999;
            // Easting 7,500,000 gives k = 0, so the longitude is exactly 21° and the latitude is
            // the footpoint latitude.
            double k = (Y - 7000000 - 500000) / 0.9999;

            // Footpoint latitude: start from arc length over the mean radius (a+b)/2, then correct
            // until the meridian arc of ps matches f within 1 mm.
            double ps = 2 * f / (a + b);
            double dt = a * (1 - e * e) * (p * ps - s2 / 2 * Math.Sin(2 * ps) + s4 / 4 * Math.Sin(4 * ps) - s6 / 6 * Math.Sin(6 * ps));
            double dif = f - dt;
            while (Math.Abs(dif) > 0.001)
            {
                ps = ps + (2 * dif) / (a + b);
                dt = a * (1 - e * e) * (p * ps - s2 / 2 * Math.Sin(2 * ps) + s4 / 4 * Math.Sin(4 * ps) - s6 / 6 * Math.Sin(6 * ps));
                dif = f - dt;
            }

            //fi iz M
            double tga = Math.Tan(ps);
            // nu is η = e'·cos of the footpoint latitude; the q terms are the inverse series
            // coefficients in powers of k.
            double nu = e2 * Math.Cos(ps);

            double n = a / Math.Sqrt(1 - e * e * (Math.Sin(ps) * Math.Sin(ps)));

            double q3 = -tga * (1 + nu * nu) / (2 * n * n);
            double q5 = tga * (5 + 3 * tga * tga + 6 * nu * nu - 6 * tga * tga * nu * nu) / (24 * n * n * n * n);//
            double q2 = 1 / (n * Math.Cos(ps));
            double q4 = -(1 + 2 * tga * tga + nu * nu) / (6 * n * n * n * Math.Cos(ps));
            double q6 = (5 + 28 * tga * tga + 24 * tga * tga * tga * tga) / (120 * n * n * n * n * n * Math.Cos(ps));

            double SGsirina = ps + q3 * k * k + q5 * k * k * k * k;
            double SGduzina = q2 * k + q4 * k * k * k + q6 * k * k * k * k * k;

            double SG = lambda0 + SGduzina;

            BL[1] = SGsirina;
            BL[2] = SG;
            return BL;
        }
        /// <summary>
        /// Same as BLh2XYZ but on Bessel, for the reverse direction.
        /// </summary>
        public static double[] BLh2XYZbessel(double latit, double longit, double hgk)
        {
            double[] xyz = new double[3];

            double a = 0;
            double b = 0;

            a = 6377397.155; //  bessel os
            b = 6356078.96325; //bessel

            double x, y, z;

            double epsilon = (a - b) * (a + b) / a / a; //  ekscentricnost prvi elipsoida
            double e_2ks = (a - b) * (a + b) / b / b; //  ekscentricnost drugi elipsoida
            double cvadrat = e_2ks * Math.Cos(latit) * Math.Cos(latit);
            double N = a * a / (b * Math.Sqrt(1 + cvadrat));

            x = (N + hgk) * Math.Cos(latit) * Math.Cos(longit);
            y = (N + hgk) * Math.Cos(latit) * Math.Sin(longit);
            z = ((1 - epsilon) * N + hgk) * Math.Sin(latit);

            xyz[0] = x;
            xyz[1] = y;
            xyz[2] = z;

            return xyz;

        }
        /// <summary>
        /// Same Bowring step as XYZ_BLh but on GRS80; the Atan(Y/X) longitude limit applies here
        /// too.
        /// </summary>
        public static double[] XYZ_BLhgrs80(double X, double Y, double Z)
        {
            double[] BLh = new double[3];
            double a, b, p, q, r, l, h, v, U;
            a = 6378137; //grsa 80
            b = 6356752.314140347; //grsb 80

            p = (a - b) * (a + b) / a / a; //prvi ekscentricitet na kvadrat
            q = (a - b) * (a + b) / b / b; //drugi ekscentricitet na kvadrat

            r = Math.Sqrt(X * X + Y * Y);
            v = Math.Atan(Z * a / r / b);

            double S, K;
            S = Math.Sin(v);
            K = Math.Cos(v);
            U = Math.Atan((Z + q * b * S * S * S) / (r - p * a * K * K * K));

            double UU, N;
            UU = Math.Cos(U);
            N = q * UU * UU;
            N = a * a / (b * Math.Sqrt(1 + N));

            BLh[0] = U; //lat u radianima
            l = Math.Atan(Y / X); //lon u radianima
            BLh[1] = l; //
            h = r / Math.Cos(U) - N; //elipsoidna visina
            BLh[2] = h;

            return BLh;

        }
    }
}
