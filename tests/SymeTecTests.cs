/*
 * Checks the SymeTec helpers: an object snap to a polyline's extents frame and the overrule behind
 * it, station text, plane geometry in CsUtil, angle conversions, the CECSpt point type and the
 * ELRILORInput prompts. Prompts read their answers from typed lines through AcadTest.Answer, and
 * the snap draws its glyph as text on the same output.
 */
using System;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using SymeTec;
using Xunit;
using static Tests.AcadTest;

namespace Tests
{
    [Collection("acad")]
    public class SymeTecTests
    {
        /// <summary>
        /// Answers getpoint with one typed coordinate pair and returns both the point it gave and
        /// what it printed.
        /// </summary>
        static Point3d? TypedPoint(string line, out string output) => Answer(() => ELRILORInput.getpoint("\nTačka:"), out output, line);

        [Fact]
        public void OkvirSnapsToTheExtentsWhileTurnedOn()
        {
            NewDrawing();
            Append(Polyline(0, 0, 10, 0, 10, 4, 3, 2));
            try
            {
                CustomOSnapApp.Turn(true);
                // The polyline's extents run from (0,0) to (10,4); near their corner the pick
                // snaps to (10,4), and the glyph is a circle with a cross whose arms reach 0.55 to
                // either side.
                Assert.Equal(new Point3d(10, 4, 0), TypedPoint("9.95,3.97", out string output));
                Assert.Contains("CIRCLE (10,4,0)", output);
                Assert.Contains("LINE (9.45,4,0) (10.55,4,0)", output);
                Assert.Contains("LINE (10,3.45,0) (10,4.55,0)", output);
                // Near the middle of the bottom edge the pick snaps to (5,0).
                Assert.Equal(new Point3d(5, 0, 0), TypedPoint("5.02,-0.03", out _));
                // Far from every snap point the typed point is kept and no glyph is drawn.
                Assert.Equal(new Point3d(2, 2, 0), TypedPoint("2,2", out output));
                Assert.DoesNotContain("CIRCLE", output);

                // Turn is not counted: one false after two trues turns the snap off.
                CustomOSnapApp.Turn(true);
                CustomOSnapApp.Turn(false);
                Assert.Equal(new Point3d(9.95, 3.97, 0), TypedPoint("9.95,3.97", out output));
                Assert.DoesNotContain("CIRCLE", output);
            }
            finally { CustomOSnapApp.Turn(false); }
        }

        [Fact]
        public void ToggleOverrulingKeepsOneOverrule()
        {
            RXClass polyline = RXObject.GetClass(typeof(Polyline));
            RXClass osOverrule = RXObject.GetClass(typeof(CustomOSnapApp.OSOverrule));
            // The overrule instance is private, so it is read by reflection to check that it is
            // disposed and replaced.
            FieldInfo field = typeof(CustomOSnapApp).GetField("_osOverrule", BindingFlags.NonPublic | BindingFlags.Static);

            CustomOSnapApp.ToggleOverruling(true, typeof(Polyline));
            CustomOSnapApp.ToggleOverruling(true, typeof(Polyline));
            var first = (CustomOSnapApp.OSOverrule)field.GetValue(null);
            Assert.True(Overrule.HasOverrule(polyline, osOverrule));
            Assert.True(Overrule.Overruling);

            CustomOSnapApp.ToggleOverruling(false, typeof(Polyline));
            Assert.False(Overrule.HasOverrule(polyline, osOverrule));
            // Turning off removes the overrule from Polyline and disposes that instance; the next
            // turn on makes a new one.
            Assert.True(first.IsDisposed);

            CustomOSnapApp.ToggleOverruling(true, typeof(Polyline));
            Assert.True(Overrule.HasOverrule(polyline, osOverrule));
            Assert.NotSame(first, field.GetValue(null));
            CustomOSnapApp.ToggleOverruling(false, typeof(Polyline));
        }

        [Fact]
        public void StationsConvertBothWays()
        {
            // Station text is kilometres, a plus, then metres padded to three digits with the
            // given decimals; rounding can carry into the kilometres, so 1999.9996 at three
            // decimals is 2+000.000.
            Assert.Equal("1714+060.81", CsUtil.realtostat(1714060.81, 2));
            Assert.Equal("12+346", CsUtil.realtostat(12345.6, 0));
            Assert.Equal("2+000.000", CsUtil.realtostat(1999.9996, 3));
            Assert.Equal(1714060.81, CsUtil.stattoreal("1714+060.81"), 6);
            Assert.Throws<ArgumentOutOfRangeException>(() => CsUtil.stattoreal("1714060.81"));
        }

        [Fact]
        public void AngleCoversEachQuadrantAndAxis()
        {
            Point2d o = new Point2d(0, 0);
            // Angles are measured counter-clockwise from +X, in [0, 2π).
            Assert.Equal(Math.PI / 4, CsUtil.angle(o, new Point2d(1, 1)), 12);
            Assert.Equal(3 * Math.PI / 4, CsUtil.angle(o, new Point2d(-1, 1)), 12);
            Assert.Equal(5 * Math.PI / 4, CsUtil.angle(o, new Point2d(-1, -1)), 12);
            Assert.Equal(7 * Math.PI / 4, CsUtil.angle(o, new Point2d(1, -1)), 12);
            Assert.Equal(0, CsUtil.angle(o, new Point2d(2, 0)));
            Assert.Equal(Math.PI, CsUtil.angle(o, new Point2d(-2, 0)));
            // The Point3d overload ignores Z: (0,2,5) lies at π/2.
            Assert.Equal(Math.PI / 2, CsUtil.angle(new Point3d(0, 0, 0), new Point3d(0, 2, 5)));
            Assert.Equal(3 * Math.PI / 2, CsUtil.angle(o, new Point2d(0, -2)));
            Assert.Equal(0, CsUtil.angle(o, o));
        }

        [Fact]
        public void LevoDesnoTellsTheSide()
        {
            // −1 when the point lies left of the direction from the first point to the second, 1
            // when it lies right.
            Assert.Equal(-1, CsUtil.LevoDesno(new Point2d(0, 0), new Point2d(10, 0), new Point2d(5, 3)));
            Assert.Equal(1, CsUtil.LevoDesno(new Point2d(0, 0), new Point2d(10, 0), new Point2d(5, -3)));
            Assert.Equal(1, CsUtil.LevoDesno(new Point3d(0, 0, 0), new Point3d(0, 10, 0), new Point3d(2, 5, 0)));
        }

        [Fact]
        public void IntersectionsMeetOrGiveNull()
        {
            Point3d a = new Point3d(0, 0, 0), b = new Point3d(10, 10, 0), c = new Point3d(0, 10, 0), d = new Point3d(10, 0, 0);
            // The last argument limits the result to the segments: with true, the diagonals of the
            // square meet at (5,5).
            Assert.Equal(new Point3d(5, 5, 0), CsUtil.inters(a, b, c, d, true));
            Assert.Null(CsUtil.inters(a, b, new Point3d(0, 1, 0), new Point3d(10, 11, 0), false));
            // With true, a crossing beyond a segment's end gives null; with false, the lines are
            // extended, so (0,0)–(2,2) and (0,16)–(2,14) meet at (8,8).
            Assert.Null(CsUtil.inters(a, new Point3d(2, 2, 0), c, d, true));
            Assert.Equal(new Point3d(8, 8, 0), CsUtil.inters(a, new Point3d(2, 2, 0), new Point3d(0, 16, 0), new Point3d(2, 14, 0), false));
            Assert.Equal(new Point3d(5, 5, 0), CsUtil.inters2d(a, new Point3d(10, 10, 7), c, new Point3d(10, 0, -3), true));
            Assert.Null(CsUtil.inters2d(a, b, new Point3d(0, 1, 5), new Point3d(10, 11, 5), false));
            Assert.Null(CsUtil.inters2d(a, new Point3d(2, 2, 0), c, d, true));
        }

        [Fact]
        public void ClosestPointProjectsOntoTheLine()
        {
            // ClosestPoint projects (3,5,9) onto the line through the two points, giving (3,0,0).
            Point3d p = new Point3d(3, 5, 9).ClosestPoint(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            Assert.Equal(3, p.X, 9);
            Assert.Equal(0, p.Y, 9);
            Assert.Equal(0, p.Z);
        }

        [Fact]
        public void GradeOfVerticalAndRightHandSegments()
        {
            // Vertical segments give ±999999999 by direction, and a zero-length one gives 0.
            Assert.Equal(999999999, CsUtil.grade(new Point3d(1, 1, 0), new Point3d(1, 5, 0)));
            Assert.Equal(-999999999, CsUtil.grade(new Point2d(1, 5), new Point2d(1, 1)));
            Assert.Equal(0, CsUtil.grade(new Point2d(1, 1), new Point2d(1, 1)));
            // With the flag, a rise of 1 over a run of −2 gives +0.5.
            Assert.Equal(0.5, CsUtil.grade(new Point3d(0, 0, 0), new Point3d(-2, 1, 0), true));
        }

        [Fact]
        public void AnglesNormaliseAndConvertToDms()
        {
            // NormalizeAngle brings an angle into [0, 2π) by whole turns: −π/2 becomes 3π/2.
            Assert.Equal(3 * Math.PI / 2, CsUtil.NormalizeAngle(-Math.PI / 2), 12);
            Assert.Equal(Math.PI / 2, CsUtil.NormalizeAngle(5 * Math.PI / 2), 12);
            // 12.5125° is 12° and 0.5125·60 = 30.75', that is 30' and 0.75·60 = 45".
            double[] dms = CsUtil.DegToDMS(12.5125);
            Assert.Equal(12, dms[0]);
            Assert.Equal(30, dms[1]);
            Assert.Equal(45, dms[2], 6);
            Assert.Equal(12.5125, CsUtil.DMSToDeg(12, 30, 45), 9);
        }

        [Fact]
        public void CECSptOperatorsAndConversions()
        {
            CECSpt p = new CECSpt(1, 2, 3), q = new CECSpt(new Point2d(4, 6));
            // Adding or subtracting two CECSpt values gives a Vector3d; the one built from a
            // Point2d has Z 0, so both results have Z 3.
            Assert.Equal(new Vector3d(5, 8, 3), p + q);
            Assert.Equal(new Vector3d(-3, -4, 3), p - q);
            Point2d flat = p;
            Point3d full = p;
            Assert.Equal(new Point2d(1, 2), flat);
            Assert.Equal(new Point3d(1, 2, 3), full);
        }

        [Fact]
        public void InputHelpersReadTypedAnswers()
        {
            NewDrawing();
            // Typing *Cancel* makes getpoint return null and getfiled an empty string.
            Assert.Null(Answer(() => ELRILORInput.getpoint("\nTačka:"), out _, "*Cancel*"));
            Assert.Equal("", Answer(() => ELRILORInput.getfiled("\nFajl:", "txt files (*.txt)|*.txt", 2), out _, "*Cancel*"));
            Assert.Equal("/tmp/a.txt", Answer(() => ELRILORInput.getfiled("\nFajl:", ".txt", 1), out _, "/tmp/a.txt"));
            // A non-numeric answer prints the message and asks again, so the second line, 2.5, is
            // the result.
            Assert.Equal(2.5, Answer(() => ELRILORInput.getreal("\nBroj:"), out string output, "x", "2.5"));
            Assert.Contains("Requires numeric value.", output);
            Assert.Equal(7, Answer(() => ELRILORInput.getint("\nCeo broj:"), out _, "7"));
            Assert.Equal("deonica A1", Answer(() => ELRILORInput.getstring("\nTekst:"), out _, "deonica A1"));
            // getangle reads degrees and returns radians: 90 gives π/2.
            Assert.Equal(Math.PI / 2, Answer(() => ELRILORInput.getangle("\nUgao:"), out _, "90").Value, 12);

            Assert.Null(Answer(() => ELRILORInput.getint("\nCeo broj:"), out _, "*Cancel*"));
            Assert.Null(Answer(() => ELRILORInput.getint("\nCeo broj:"), out _, ""));
            Assert.Null(Answer(() => ELRILORInput.getreal("\nBroj:"), out _, "*Cancel*"));
            Assert.Null(Answer(() => ELRILORInput.getdist("\nDužina:"), out _, "*Cancel*"));
            Assert.Null(Answer(() => ELRILORInput.getangle("\nUgao:"), out _, "*Cancel*"));
            Assert.Null(Answer(() => ELRILORInput.getpoint("\nTačka:", new Point3d(1, 2, 0)), out _, "*Cancel*"));
        }
    }
}
