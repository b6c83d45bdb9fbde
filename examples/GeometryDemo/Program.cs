// Example for 001_Geometry: the union of two overlapping squares, triangulated.
using Geometry;

// Builds a size by size square as four segments, each corner joined to the next and the last back
// to the first, so the outline is closed.
static List<Segment> Square(double x, double y, double size)
{
    var p = new[] { new Point3(x, y, 0), new Point3(x + size, y, 0), new Point3(x + size, y + size, 0), new Point3(x, y + size, 0) };
    return Enumerable.Range(0, 4).Select(i => new Segment(p[i], p[(i + 1) % 4])).ToList();
}

static string Xy(Point3 p) => $"({p.X}, {p.Y})";

// Squares (0,0)–(4,4) and (2,2)–(6,6) overlap in a 2 by 2 square, so the union has area 28 and
// eight corners.
List<Segment> outline = Utils.Union(Square(0, 0, 4), Square(2, 2, 4));
// Takes each segment's start as a corner, which relies on the outline's segments running end to
// end.
List<Point3> contour = outline.Select(s => s.P1).ToList();
// The vertIdx values become the triangle indices printed below.
for (int i = 0; i < contour.Count; i++)
    contour[i].vertIdx = i;

Console.WriteLine($"Outline of the union ({contour.Count} corners):");
foreach (Point3 p in contour)
    Console.WriteLine($"  {p.vertIdx}: {Xy(p)}");

List<Triangle> triangles = Triangulation.TriangulateContour(contour);
Console.WriteLine($"Triangles ({triangles.Count}):");
foreach (Triangle t in triangles)
    Console.WriteLine($"  [{string.Join(", ", t.Indices)}] {Xy(t.Segments[0].P1)} {Xy(t.Segments[1].P1)} {Xy(t.Segments[2].P1)}");
