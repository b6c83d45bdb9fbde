/*
 * Triangle stored as three edge segments P1→P2, P2→P3 and P3→P1, plus three vertex indices. The
 * point constructors hand the same point object to two consecutive edges. Plane slicing,
 * shared-edge adjacency and OrderTriangles' chaining all work on these segments.
 */
using System.Collections.Generic;

namespace Geometry
{
    public class Triangle
    {
        /// <summary>
        /// The segment-array constructor stores the caller's array reference in place of this one.
        /// </summary>
        public Segment[] Segments = new Segment[3];
        /// <summary>
        /// Placeholder zeros that Triangulation replaces with source vertex indices.
        /// </summary>
        public int[] Indices = { 0, 0, 0 };

        public Triangle(Segment[] segments)
        {
            Segments = segments;
        }

        /// <summary>
        /// Each vertex object is shared by two edges, so translating one edge also moves an end of
        /// its neighbour.
        /// </summary>
        public Triangle(Point3 p1, Point3 p2, Point3 p3)
        {
            Segments[0] = new Segment(p1, p2);
            Segments[1] = new Segment(p2, p3);
            Segments[2] = new Segment(p3, p1);
        }

        public Triangle(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            Segments[0] = new Segment(p1.ToPoint3(), p2.ToPoint3());
            Segments[1] = new Segment(p2.ToPoint3(), p3.ToPoint3());
            Segments[2] = new Segment(p3.ToPoint3(), p1.ToPoint3());
        }

        /// <summary>
        /// Returns a segment between the first two edge hits, or null with fewer than two. A plane
        /// through a vertex is reported by both edges meeting there, so the result can have zero
        /// length.
        /// </summary>
        public Segment IntersectWithPlane(Plane p)
        {
            int intersectionCount = 0;
            Point3[] intersections = new Point3[2];

            foreach (Segment s in Segments)
            {
                Point3 intersectionPoint = p.IntersectSegment(s);

                if (intersectionPoint != null)
                {
                    intersections[intersectionCount] = intersectionPoint;
                    intersectionCount++;

                    if (intersectionCount == 2)
                    {
                        return new Segment(intersections[0], intersections[1]);
                    }
                }
            }

            return null!;
        }

        /// <summary>
        /// Adjacent when some edge of one equals some edge of the other, in either direction,
        /// within Point3 tolerance.
        /// </summary>
        public bool isAdjacentTo(Triangle t)
        {
            // Check if any two segments are the same and return true on success
            foreach (Segment s1 in this.Segments)
            {
                foreach (Segment s2 in t.Segments)
                {
                    if (s1.Equals(s2))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chains triangles so each shares an edge with the one before it. Items are removed from
        /// the argument list, and an empty list throws. A triangle with no unsorted neighbour is
        /// followed by the first one left, which starts a new chain.
        /// </summary>
        public static List<Triangle> OrderTriangles(List<Triangle> unorderedTriangles)
        {
            List<Triangle> sortedTriangles = new List<Triangle>() { unorderedTriangles[0] };
            Triangle currentTriangle = unorderedTriangles[0];
            unorderedTriangles.Remove(unorderedTriangles[0]);

            while (unorderedTriangles.Count > 0)
            {
                // If the count is unchanged after the scan, no neighbour was found.
                int left = unorderedTriangles.Count;
                for (int i = 0; i < unorderedTriangles.Count; i++)
                {
                    if (currentTriangle.isAdjacentTo(unorderedTriangles[i]))
                    {
                        sortedTriangles.Add(unorderedTriangles[i]);
                        unorderedTriangles.RemoveAt(i);
                        // The newly added triangle becomes the one the next scan must touch.
                        currentTriangle = sortedTriangles[sortedTriangles.Count - 1];
                        break;
                    }
                }
                if (unorderedTriangles.Count == left)
                {
                    currentTriangle = unorderedTriangles[0];
                    sortedTriangles.Add(currentTriangle);
                    unorderedTriangles.RemoveAt(0);
                }
            }

            return sortedTriangles;
        }

        public override string ToString()
        {
            // Each edge's P1 is a distinct vertex, so the three give the corners in order.
            string output = "P1: " + Segments[0].P1?.ToString() + ", " + "P2: " + Segments[1].P1?.ToString() + ", " + "P3: " + Segments[2].P1?.ToString();

            if (this.Indices != null)
            {
                output += "\nIndices: " + Indices[0].ToString() + ", " + Indices[1].ToString() + ", " + Indices[2].ToString();
            }
            return output;
        }
    }
}
