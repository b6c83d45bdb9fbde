/*
 * Axis-aligned cube given by a center and an edge length, with corner generation and a fixed
 * triangle index list for drawing it as a mesh. FromBounds3D uses the largest extent of a box as
 * the edge, so the cube encloses that box. _offset widens every half-edge when the corners are
 * produced.
 */
namespace Geometry
{
    public class Cube
    {
        public Point3 Center { get; set; }
        public double EdgeLength { get; set; }

        private double _offset;

        public Cube(Point3 center, double edgeLength, double offset)
        {
            Center = center;
            EdgeLength = edgeLength;
            _offset = offset;
        }

        /// <summary>
        /// Example: a box 2 wide, 4 high and 1 deep gives a cube of edge 4, centered on the box's
        /// center.
        /// </summary>
        public static Cube FromBounds3D(Bounds3D bounds, double offset)
        {
            double height = bounds.GetHeight();
            double width = bounds.GetWidth();
            double sizeZ = bounds.GetSizeZ();
            double maxEdgeLength = new[] { height, width, sizeZ }.Max();
            return new Cube(bounds.GetCenter(), maxEdgeLength, offset);
        }

        /// <summary>
        /// With edge 4 and offset 0.5, every corner lies at center ±2.5 per axis. In the array
        /// index, bit 0 selects +X, bit 1 selects +Y and bit 2 selects +Z.
        /// </summary>
        public Point3[] GetCornerPoints()
        {
            double halfEdge = EdgeLength / 2 + _offset;

            return new Point3[]
            {
                new Point3(Center.X - halfEdge, Center.Y - halfEdge, Center.Z - halfEdge),
                new Point3(Center.X + halfEdge, Center.Y - halfEdge, Center.Z - halfEdge),
                new Point3(Center.X - halfEdge, Center.Y + halfEdge, Center.Z - halfEdge),
                new Point3(Center.X + halfEdge, Center.Y + halfEdge, Center.Z - halfEdge),
                new Point3(Center.X - halfEdge, Center.Y - halfEdge, Center.Z + halfEdge),
                new Point3(Center.X + halfEdge, Center.Y - halfEdge, Center.Z + halfEdge),
                new Point3(Center.X - halfEdge, Center.Y + halfEdge, Center.Z + halfEdge),
                new Point3(Center.X + halfEdge, Center.Y + halfEdge, Center.Z + halfEdge),
            };
        }

        /// <summary>
        /// Twelve triangles, two per face, indexing into the corner order that GetCornerPoints
        /// returns.
        /// </summary>
        public int[] GetIndices()
        {
            return new int[]
            {
                4, 5, 6,
                5, 7, 6,
                0, 2, 1,
                1, 2, 3,
                0, 1, 4,
                1, 5, 4,
                2, 7, 3,
                2, 6, 7,
                1, 3, 7,
                1, 7, 5,
                0, 4, 6,
                0, 6, 2
            };
        }
    }
}
