/*
 * xUnit checks of the Geometry library. Each test builds small shapes with P, Outline, Square and
 * Indexed, runs the Utils, Segment, Line, Plane, Triangle, Triangulation, Bounds and Vector3
 * operations on them, and compares counts, areas, indices and exact points. Where the order of
 * output is not pinned down, a test checks areas or closure instead of exact segment lists.
 * Indexed writes vertIdx into its points, which the index checks depend on. No state is shared
 * between tests.
 */
using Geometry;
using Xunit;

namespace Geometry.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Z defaults to 0, so most shapes lie in the XY plane.
        /// </summary>
        static Point3 P(double x, double y, double z = 0) => new Point3(x, y, z);

        /// <summary>
        /// Joins each point to the next and the last back to the first, so n points give n segments
        /// forming a closed chain.
        /// </summary>
        static List<Segment> Outline(params Point3[] pts)
        {
            var segs = new List<Segment>();
            for (int i = 0; i < pts.Length; i++)
                segs.Add(new Segment(pts[i], pts[(i + 1) % pts.Length]));
            return segs;
        }

        static List<Segment> Square(double x0, double y0, double size) =>
            Outline(P(x0, y0), P(x0 + size, y0), P(x0 + size, y0 + size), P(x0, y0 + size));

        // Shoelace area of a closed outline whose segments run end to end.
        static double Area(List<Segment> segs) =>
            Math.Abs(segs.Sum(s => s.P1.X * s.P2.Y - s.P2.X * s.P1.Y)) / 2;

        /// <summary>
        /// Corners are the start points of the three segments. The absolute value makes the result
        /// independent of the triangle's orientation.
        /// </summary>
        static double Area(Triangle t)
        {
            var a = t.Segments[0].P1; var b = t.Segments[1].P1; var c = t.Segments[2].P1;
            return Math.Abs(Point3.crossProduct(a, b, c)) / 2;
        }

        /// <summary>
        /// Each segment must end where the next one starts, including the last into the first, as
        /// judged by Point3's Equals. An empty list passes.
        /// </summary>
        static void AssertClosedChain(List<Segment> segs)
        {
            for (int i = 0; i < segs.Count; i++)
                Assert.Equal(segs[(i + 1) % segs.Count].P1, segs[i].P2);
        }

        [Fact]
        public void Union_and_Intersect_of_overlapping_squares_give_their_outlines()
        {
            // Squares (0,0)–(2,2) and (1,1)–(3,3) overlap in the unit square (1,1)–(2,2). The
            // union is 4 + 4 − 1 = 7 with eight corners, and the intersection is that unit square,
            // with all X between 1 and 2.
            var union = Utils.Union(Square(0, 0, 2), Square(1, 1, 2));
            Assert.Equal(8, union.Count);
            AssertClosedChain(union);
            Assert.Equal(7, Area(union), 6);

            var inter = Utils.Intersect(Square(0, 0, 2), Square(1, 1, 2));
            Assert.Equal(4, inter.Count);
            Assert.Equal(1, Area(inter), 6);
            Assert.All(inter, s => Assert.InRange(s.P1.X, 1, 2));

            // Disjoint squares and a null first operand are both expected to give an empty list,
            // not null.
            Assert.Empty(Utils.Intersect(Square(0, 0, 1), Square(5, 5, 1)));
            Assert.Empty(Utils.Intersect(null, Square(0, 0, 1)));
        }

        [Fact]
        public void SortSegments_chains_and_orients_shuffled_segments()
        {
            var segs = Square(0, 0, 2);
            // The third piece is reversed, so SortSegments has to orient segments as well as order
            // them.
            var shuffled = new List<Segment> { segs[2], segs[0], new Segment(segs[3].P2, segs[3].P1), segs[1] };
            var sorted = Utils.SortSegments(shuffled);
            Assert.Equal(4, sorted.Count);
            AssertClosedChain(sorted);
            // Unlike Intersect, these return null for empty or null input.
            Assert.Null(Utils.SortSegments(new List<Segment>()));
            Assert.Null(Utils.SimplifySegments(null));
        }

        [Fact]
        public void SimplifySegments_merges_collinear_pieces_also_across_the_closing_point()
        {
            // The square starts in the middle of its bottom edge, so the first and last pieces merge too.
            var segs = Outline(P(1, 0), P(2, 0), P(2, 1), P(2, 2), P(0, 2), P(0, 0));
            // Merging (2,0)–(2,1)–(2,2) and the closing pieces (0,0)–(1,0)–(2,0) leaves the four
            // sides of the square.
            var simple = Utils.SimplifySegments(segs);
            Assert.Equal(4, simple.Count);
            Assert.Contains(simple, s => s.Equals(new Segment(P(0, 0), P(2, 0))));
            Assert.Contains(simple, s => s.Equals(new Segment(P(2, 0), P(2, 2))));
        }

        [Fact]
        public void TryMerge_and_IsJoint_rules()
        {
            var a = new Segment(P(0, 0), P(1, 0));
            // The two pieces share (1,0) and are collinear, but the second is given end first. The
            // merge spans the outer ends, (0,0)–(3,0), of length 3.
            Assert.True(Segment.TryMerge(a, new Segment(P(3, 0), P(1, 0)), out var merged));
            Assert.True(merged.Equals(new Segment(P(0, 0), P(3, 0))));
            Assert.Equal(3, merged.Length, 9);

            // A corner joins but does not merge; failure hands back Invalid.
            var corner = new Segment(P(1, 0), P(1, 1));
            Assert.True(Segment.IsJoint(a, corner));
            Assert.False(Segment.TryMerge(a, corner, out merged));
            // A failed merge must hand back the shared Invalid instance itself, not a copy.
            Assert.Same(Segment.Invalid, merged);

            // Containment and overlap are no joints; apart is none either.
            Assert.False(Segment.IsJoint(new Segment(P(0, 0), P(2, 0)), a));
            Assert.False(Segment.IsJoint(a, new Segment(P(5, 5), P(6, 6))));
            // The common point of a and the corner is a's end (1,0); segments that do not touch
            // give null.
            Assert.Equal(a.P2, a.CommonPoint(corner));
            Assert.Null(a.CommonPoint(new Segment(P(5, 5), P(6, 6))));
        }

        /// <summary>
        /// Writes each point's position into its vertIdx and returns the same point objects, so a
        /// triangle index can be looked up in the list.
        /// </summary>
        static List<Point3> Indexed(params Point3[] pts)
        {
            for (int i = 0; i < pts.Length; i++)
                pts[i].vertIdx = i;
            return pts.ToList();
        }

        [Fact]
        public void Triangulation_clips_a_concave_polygon_into_triangles_inside_it()
        {
            // An L shape, clockwise from its reflex corner, lying in a tilted plane (z = x).
            var flat = Indexed(P(2, 2), P(4, 2), P(4, 0), P(0, 0), P(0, 4), P(2, 4));
            // Lifts each point to z = x and keeps its index. The unlifted points in flat serve as
            // the XY contour for the inside checks.
            var contour = flat.Select(p => new Point3(p.X, p.Y, p.X) { vertIdx = p.vertIdx }).ToList();
            var tris = Triangulation.TriangulateContour(contour);

            // Six corners give 6 − 2 = 4 triangles. The L is 4×4 minus a 2×2 notch, so its area is
            // 12.
            Assert.Equal(4, tris.Count);
            // Projected to XY, the triangles cover the L's area (12) and each lies inside it.
            Assert.Equal(12, tris.Sum(Area), 6);
            foreach (var t in tris)
            {
                // Centroid of the triangle in XY. A triangle inside the L has its centroid inside
                // too.
                var c = P(t.Segments.Average(s => s.P1.X), t.Segments.Average(s => s.P1.Y));
                Assert.True(Utils.IsPointInContour(c, flat), t.ToString());
                // Each Indices entry must name the contour position of the matching corner.
                for (int k = 0; k < 3; k++)
                    Assert.Equal(contour[t.Indices[k]], t.Segments[k].P1);
            }

            // An arrow, counterclockwise: the ear at (0,0) would hold the notch corner (2,1).
            var arrow = Indexed(P(0, 0), P(4, 0), P(4, 4), P(2, 1), P(0, 4));
            // Each triangle is used as a three-point contour: no arrow corner other than its own
            // may fall inside it. That rules out the ear (0,4), (0,0), (4,0), since 2 + 1 < 4 puts
            // (2,1) inside.
            foreach (var t in Triangulation.TriangulateContour(arrow))
            {
                var corners = t.Segments.Select(s => s.P1).ToList();
                Assert.DoesNotContain(arrow, p => !corners.Contains(p) && Utils.IsPointInContour(p, corners));
            }

            // Two points cannot form a triangle.
            Assert.Throws<InvalidOperationException>(() => Triangulation.TriangulateContour(Indexed(P(0, 0), P(1, 1))));
        }

        [Fact]
        public void Utils_TriangulateContour_and_TriangulateSides_carry_the_vertex_indices()
        {
            var square = Indexed(P(0, 0), P(2, 0), P(2, 2), P(0, 2));
            // A square gives two triangles covering its area of 4, uses all four indices, and
            // leaves the input list at four points.
            var tris = Utils.TriangulateContour(square);
            Assert.Equal(2, tris.Count);
            Assert.Equal(4, tris.Sum(Area), 6);
            Assert.Equal(4, square.Count);
            Assert.Equal(new[] { 0, 1, 2, 3 }, tris.SelectMany(t => t.Indices).Distinct().OrderBy(i => i));
            // An arrow of area 10 whose notch corner (2,1) is reflex: no triangle may lie outside it.
            Assert.Equal(10, Utils.TriangulateContour(Indexed(P(0, 0), P(4, 0), P(4, 4), P(2, 1), P(0, 4))).Sum(Area), 6);

            // The top is a copy of the bottom at z = 1, with indices shifted by 3. Three side
            // quads give six triangles; the first quad uses bottom 0, 1 and top 3, 4. Contours of
            // unequal length give none.
            var bottom = Indexed(P(0, 0), P(1, 0), P(0, 1));
            var top = bottom.Select(p => new Point3(p.X, p.Y, 1) { vertIdx = p.vertIdx + 3 }).ToList();
            var sides = Utils.TriangulateSides(top, bottom);
            Assert.Equal(6, sides.Count);
            Assert.Equal(new[] { 0, 3, 4 }, sides[0].Indices);
            Assert.Equal(new[] { 0, 4, 1 }, sides[1].Indices);
            Assert.Empty(Utils.TriangulateSides(top, bottom.Take(2).ToList()));
        }

        [Fact]
        public void Plane_intersects_segments_lines_and_projects_points()
        {
            // The normal (0,0,2) comes out unit length and D is 5. A vertical segment from z 0 to
            // 10 meets the plane at (1,2,5), while one ending at z 4, or one lying at z 1, gives
            // null. (7,7,3) lies 3 − 5 = −2 from it.
            var plane = Plane.FromPointAndNormal(P(0, 0, 5), new Vector3(0, 0, 2));
            Assert.Equal(5, plane.D, 9);
            Assert.True(plane.Normal.IsNormalized());
            Assert.Equal(P(1, 2, 5), plane.IntersectSegment(new Segment(P(1, 2, 0), P(1, 2, 10))));
            Assert.Null(plane.IntersectSegment(new Segment(P(1, 2, 0), P(1, 2, 4))));
            Assert.Null(plane.IntersectSegment(new Segment(P(0, 0, 1), P(1, 0, 1))));
            Assert.Equal(P(1, 2, 5), plane.ProjectPoint(P(1, 2, 0)));
            Assert.Equal(-2, plane.SignedDistanceToPoint(P(7, 7, 3)), 9);
            Assert.Equal(P(0, 0, 5), plane.PointOnPlane());
            // The test expects D to fall by 2, from 5 to 3.
            plane.ShiftAlongNormal(2, -1);
            Assert.Equal(3, plane.D, 9);

            // On z = x, (3,1,−8) is expected at (3,1,3). The point moves along Z only; a
            // perpendicular projection would give (−2.5,1,−2.5).
            var tilted = new Plane(new Vector3(-1, 0, 1), 0); // z = x
            Assert.Equal(P(3, 1, 3), Utils.ProjectPointToPlane(P(3, 1, -8), tilted));
            Assert.Equal(new[] { P(1, 0, 1), P(2, 5, 2) }, Utils.ProjectContourToPlane(tilted, new List<Point3> { P(1, 0), P(2, 5) }));

            // An up line at x = 1 is parallel to the plane x = 0. Utils signals this with X =
            // double.MinValue, while Plane.ProjectPoint throws.
            var vertical = new Plane(new Vector3(1, 0, 0), 0);
            Assert.Null(vertical.IntersectLine(new Line(P(1, 0, 0), Vector3.Up())));
            Assert.Equal(double.MinValue, Utils.ProjectPointToPlane(P(1, 0, 0), vertical).X);
            Assert.Throws<InvalidOperationException>(() => vertical.ProjectPoint(P(1, 0, 0)));
        }

        [Fact]
        public void Lines_and_segments_intersect_only_where_both_hold_the_point()
        {
            // The square's diagonals cross at (2,2). A parallel line fails and hands back the
            // Point3.Origin instance; the same line at z 1 is skew. Equals accepts other points on
            // the same line.
            var l1 = Line.From2Points(P(0, 0), P(4, 4));
            var l2 = Line.From2Points(P(0, 4), P(4, 0));
            Assert.True(l1.IntersectWithLine(l2, out var x));
            Assert.Equal(P(2, 2), x);
            Assert.False(l1.IntersectWithLine(Line.From2Points(P(1, 0), P(5, 4)), out x));
            Assert.Same(Point3.Origin, x);
            Assert.False(l1.IntersectWithLine(Line.From2Points(P(0, 4, 1), P(4, 0, 1)), out _)); // skew
            Assert.True(l1.Equals(Line.From2Points(P(5, 5), P(-1, -1))));

            // The direction (5,0,0) needs no normalizing: (3,4) drops to (3,0).
            Assert.Equal(P(3, 0), new Line(P(0, 0), new Vector3(5, 0, 0)).Project(P(3, 4)));
            var perp = new Line(P(0, 0), Vector3.UnitX).PerpendicularFrom(P(3, 4, 2));
            Assert.True(perp.LineVec.isParallelTo(Vector3.UnitY));

            var s1 = new Segment(P(0, 0), P(4, 4));
            Assert.True(s1.IntersectWith(new Segment(P(0, 4), P(4, 0)), out var hit));
            Assert.Equal(P(2, 2), hit);
            // The lines meet at (2,2), but that lies beyond the second segment's end (1,3), so the
            // segments miss.
            Assert.False(s1.IntersectWith(new Segment(P(0, 4), P(1, 3)), out _));
            Assert.True(Segment.OnSegment(s1, P(1, 1)));
            Assert.False(Segment.OnSegment(s1, P(-1, -1)));
            var mirrored = new Segment(P(1, 0), P(3, 0));
            // Scaling by −1 is expected to mirror the segment through the origin, to
            // (−1,0)–(−3,0), which holds (−2,0).
            mirrored.ScaleBy(-1);
            Assert.True(Segment.OnSegment(mirrored, P(-2, 0)));
        }

        [Fact]
        public void Triangle_cut_by_a_plane_and_ordering_by_shared_edges()
        {
            // The plane z = 1 cuts the edges from (0,0,0) halfway, at (1,0,1) and (0,1,1). The
            // plane z = 5 misses the triangle, giving null.
            var t = new Triangle(P(0, 0, 0), P(2, 0, 2), P(0, 2, 2));
            var cut = t.IntersectWithPlane(new Plane(Vector3.UnitZ, 1));
            Assert.True(cut.Equals(new Segment(P(1, 0, 1), P(0, 1, 1))));
            Assert.Null(t.IntersectWithPlane(new Plane(Vector3.UnitZ, 5)));

            var a = new Triangle(P(0, 0), P(1, 0), P(0, 1));
            var far = new Triangle(P(5, 5), P(6, 5), P(5, 6));
            var b = new Triangle(P(1, 0), P(1, 1), P(0, 1));
            var c = new Triangle(P(1, 1), P(1, 0), P(2, 0));
            // a and b share the edge (1,0)–(0,1). a and c share only the corner (1,0), which does
            // not count.
            Assert.True(a.isAdjacentTo(b));
            Assert.False(a.isAdjacentTo(c));
            var list = new List<Triangle> { a, c, b };
            // OrderTriangles empties the list it is given. c follows b through their shared edge
            // (1,0)–(1,1).
            var ordered = Triangle.OrderTriangles(list);
            Assert.Equal(new[] { a, b, c }, ordered);
            Assert.Empty(list);
            // a's neighbours b and d branch: after the chain a, b, c comes d.
            var d = new Triangle(P(0, 0), P(0, 1), P(-1, 0));
            Assert.Equal(new[] { a, b, c, d }, Triangle.OrderTriangles(new List<Triangle> { a, b, d, c }));
            Assert.False(a.isAdjacentTo(far));
        }

        [Fact]
        public void Bounds_union_center_and_cube_corners()
        {
            // Default bounds have a negative width and their centre at the origin.
            var empty = new Bounds3D();
            Assert.True(empty.GetWidth() < 0);
            Assert.Equal(Point3.Origin, empty.GetCenter());

            var b1 = new Bounds3D(new List<Point3> { P(0, 0, 0), P(2, 4, 1) }, 99);
            var b2 = new Bounds3D(new List<Point3> { P(-1, 1, 2), P(1, 2, 3) }, 0);
            var u = Bounds3D.Union(new List<Bounds3D> { b1, b2 });
            // The union takes the minimum and maximum on each axis: X from −1 to 2, Y from 0 to 4,
            // Z from 0 to 3.
            Assert.Equal(new[] { -1.0, 0, 0, 2, 4, 3 }, new[] { u.Xmin, u.Ymin, u.Zmin, u.Xmax, u.Ymax, u.Zmax });
            Assert.Equal(P(0.5, 2, 1.5), u.GetCenter());
            Assert.Equal(Orientation.Vertical, u.GetOrientation());
            var flat = new Bounds2D(u);
            Assert.Equal(Orientation.Horizontal, new Bounds2D { Xmin = 0, Xmax = 10, Ymin = 0, Ymax = 10 }.GetOrientation());
            Assert.Equal(u.GetHeight(), Bounds2D.Union(new List<Bounds2D> { b1, b2 }).GetHeight());
            flat.Translate(new Vector3(1, 1, 1));
            Assert.Equal(P(0, 1, 0), flat.GetTopLeft());

            // The largest extent is Y, at 4. Corners lie EdgeLength / 2 + 1 = 3 from the centre
            // (0.5,2,1.5), which gives (−2.5,−1,−1.5) and (3.5,5,4.5). Twelve triangles of three
            // indices make 36.
            var cube = Cube.FromBounds3D(u, 1);
            Assert.Equal(4, cube.EdgeLength);
            var corners = cube.GetCornerPoints();
            Assert.Equal(P(-2.5, -1, -1.5), corners[0]);
            Assert.Equal(P(3.5, 5, 4.5), corners[7]);
            Assert.Equal(36, cube.GetIndices().Length);
        }

        [Fact]
        public void Vector_and_point_math()
        {
            var p = P(1, 0, 0);
            // The angle is in degrees: a 90 degree turn about +Z takes (1,0,0) to (0,1,0), and the
            // axis length does not matter.
            p.RotateAroundAxis(90, new Vector3(0, 0, 2));
            Assert.Equal(P(0, 1, 0), p);

            var v = new Vector3(1, 2, 3);
            // Translation by (10, 20, 30) and w = 2.
            v.TransformByMatrix4(new netDxf.Matrix4(1, 0, 0, 10, 0, 1, 0, 20, 0, 0, 1, 30, 0, 0, 0, 2));
            Assert.Equal(new Vector3(5.5, 11, 16.5), v);

            // The offset (1,1,1) is added; without it the coordinates pass unchanged.
            var dxf = P(1, 2, 3).ToNetDxfVector3(new Vector3(1, 1, 1));
            Assert.Equal((2.0, 3.0, 4.0), (dxf.X, dxf.Y, dxf.Z));
            Assert.Equal(3.0, P(1, 2, 3).ToNetDxfVector3().Z);

            Assert.Equal(new Vector3(0, 0, 1), Vector3.Cross(Vector3.UnitX, Vector3.UnitY));
            Assert.Equal(90, Vector3.AngleBetween(Vector3.UnitX, Vector3.UnitY), 9);
            // A zero vector has no angle.
            Assert.Throws<InvalidOperationException>(() => Vector3.AngleBetween(Vector3.NullVec, Vector3.UnitY));
            Assert.True(new Vector3(-2, 0, 0).isParallelTo(Vector3.UnitX));
            Assert.False(new Vector3(1, 1, 0).isParallelTo(Vector3.UnitX));
            Assert.Equal(new Vector3(0, 0, 2), new Vector3(2, 0, 0).GetPerpendicularVector());
            Assert.Equal(P(0.5, 1, 1.5), P(1, 2, 3) * 0.5);
            // Points 0.0005 apart count as equal. 1.00004 and 1.00006 must also hash alike, for
            // the HashSet to find the point.
            Assert.True(P(1, 1, 1).Equals(P(1.0005, 1, 1)));
            Assert.Contains(P(1.00004, 0), new HashSet<Point3> { P(1.00006, 0) });
            Assert.True(Vector3.isColinear(new Vector3(1, 0, 0), new Vector3(1, 0.0005, 0)));
            // An offset of 0.0005 on (1,0,0) still counts as collinear, but 0.005 on (10,0,0) does
            // not.
            Assert.False(Vector3.isColinear(new Vector3(10, 0, 0), new Vector3(10, 0.005, 0)));
        }

        [Fact]
        public void Point_in_contour_and_clockwise_sort()
        {
            // An L contour: (1,3) lies in the tall arm and (3,3) in the missing corner. An empty
            // contour holds nothing.
            var l = new List<Point3> { P(0, 0), P(0, 4), P(2, 4), P(2, 2), P(4, 2), P(4, 0) };
            Assert.True(Utils.IsPointInContour(P(1, 3), l));
            Assert.False(Utils.IsPointInContour(P(3, 3), l));
            Assert.False(Utils.IsPointInContour(P(1, 1), new List<Point3>()));

            // The expected order (0,1), (1,0), (0,−1) runs clockwise seen from +Z. Fewer than
            // three points, or points not at one Z, throw.
            var sorted = Utils.SortPointsClockwise(new List<Point3> { P(1, 0), P(0, 1), P(0, -1) });
            Assert.Equal(new[] { P(0, 1), P(1, 0), P(0, -1) }, sorted);
            Assert.Throws<ArgumentException>(() => Utils.SortPointsClockwise(new List<Point3> { P(0, 0), P(1, 1) }));
            Assert.Throws<ArgumentException>(() => Utils.SortPointsClockwise(new List<Point3> { P(0, 0), P(1, 1), P(0, 1, 1) }));
            // The contours span Z from −2 to 0 and from 3 to 5; the expected 7 is 5 − (−2).
            Assert.Equal(7, Utils.getDepthBetweenContours(new List<Point3> { P(0, 0, 0), P(0, 0, -2) }, new List<Point3> { P(0, 0, 3), P(0, 0, 5) }));
        }
    }
}
