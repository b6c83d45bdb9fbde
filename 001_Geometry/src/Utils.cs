/*
 * Static geometry helpers built on the Clipper2 library and the Point3, Segment, Triangle and
 * Plane types. Union and Intersect chain a segment list into a single Clipper path, run the
 * boolean operation and rebuild segments from the first result path. The rebuilt segments are then
 * reordered into a connected chain by SortSegments and DFS, turned head to tail by alignSegments
 * and merged by SimplifySegments. Separate helpers ear-clip a contour into indexed triangles,
 * build side-wall triangles between two contours, test point-in-polygon, order points around their
 * centroid and project points onto planes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Clipper2Lib;

namespace Geometry
{
    public static class Utils
    {
        /// <summary>
        /// Shared tolerance, also used by Vector3 for its near-zero and equality tests.
        /// </summary>
        public static readonly double Epsilon = 0.001;
        public static readonly int Precision = 4;

        /// <summary>
        /// Strict comparison: IsZero(0.0009) is true but IsZero(0.001) is false.
        /// </summary>
        public static bool IsZero(this double d)
        {
            return Math.Abs(d) < Epsilon;
        }

        /// <summary>
        /// Both inputs become a single path each; results come back with Z = 0, and only the first
        /// result path is kept.
        /// </summary>
        public static List<Segment> Union(List<Segment> shape1, List<Segment> shape2)
        {
            PathsD subject = SegmentLstToPathsD(shape1);
            PathsD clip = SegmentLstToPathsD(shape2);
            return PathsDToSegmentLst(Clipper.Union(subject, clip, FillRule.NonZero, 2));
        }

        /// <summary>
        /// Null or empty input returns null, not an empty list.
        /// </summary>
        public static List<Segment> SimplifySegments(List<Segment> segmentLst)
        {
            if (segmentLst == null || !segmentLst.Any())
                return null;

            // Works on a copy so the caller's list keeps its order and length.
            List<Segment> simplifiedSegmentList = new List<Segment>(segmentLst);

            // Passes repeat until a full pass merges nothing, because a merged segment is only
            // compared with its new neighbour on the next pass.
            bool mergedSegment = true;
            while (mergedSegment)
            {
                mergedSegment = false;

                for (int i = 0; i < simplifiedSegmentList.Count; i++)
                {
                    Segment mergedSegments;

                    // The list is treated as a ring: the last segment is also tried against the
                    // first.
                    if (i == simplifiedSegmentList.Count - 1)
                    {
                        if (Segment.TryMerge(simplifiedSegmentList[i], simplifiedSegmentList[0], out mergedSegments))
                        {
                            // Removing index i before index 0 keeps i valid; the merged segment is
                            // appended at the end.
                            simplifiedSegmentList.RemoveAt(i);
                            simplifiedSegmentList.RemoveAt(0);
                            simplifiedSegmentList.Add(mergedSegments);
                            mergedSegment = true;
                        }
                    }
                    else
                    {
                        if (Segment.TryMerge(simplifiedSegmentList[i], simplifiedSegmentList[i + 1],
                                out mergedSegments))
                        {
                            // Replacing the pair at the same index keeps the chain order intact.
                            simplifiedSegmentList.RemoveRange(i, 2);
                            simplifiedSegmentList.Insert(i, mergedSegments);
                            mergedSegment = true;
                        }
                    }
                }
            }

            return simplifiedSegmentList;
        }

        /// <summary>
        /// Turns each segment of a connected list so that its P2 is the point it shares with the
        /// following segment. Requires a non-empty list. circularFillSegment is the first segment
        /// of the current loop; when a segment shares no point with its successor, it is matched
        /// against that start, closing the loop, and the successor becomes the start of the next
        /// loop. A segment that shares no point with either is left out of the result.
        /// </summary>
        private static List<Segment> alignSegments(List<Segment> segments)
        {
            List<Segment> alignedSegments = new List<Segment>();
            Segment circularFillSegment = segments[0];

            for (int i = 0; i < segments.Count; i++)
            {
                Segment nextSegment;
                Segment currentSegment = segments[i];

                if (i < segments.Count - 1)
                    nextSegment = segments[i + 1];
                else
                    nextSegment = circularFillSegment;

                // A null result means the two segments share no endpoint.
                Point3 nextSegCommonPoint = currentSegment.CommonPoint(nextSegment);

                if ( nextSegCommonPoint != null)
                {
                    if (currentSegment.P1.Equals(nextSegCommonPoint))
                    {
                        currentSegment.Reverse();
                    }

                    alignedSegments.Add(currentSegment);
                }
                else
                {
                    Point3 circlFillSegCommonPoint = currentSegment.CommonPoint(circularFillSegment);
                    if (circlFillSegCommonPoint != null)
                    {
                        if (currentSegment.P1.Equals(circlFillSegCommonPoint))
                        {
                            currentSegment.Reverse();
                        }
                        alignedSegments.Add(currentSegment);
                        if (i < segments.Count - 1)
                        {
                            circularFillSegment = segments[i + 1];
                        }
                    }
                }
                
            }
            return alignedSegments;
        }

        /// <summary>
        /// Null or empty input returns null. The result is the list reordered by DFS and then
        /// oriented by alignSegments.
        /// </summary>
        public static List<Segment> SortSegments(List<Segment> segments)
        {
            if (segments == null || !segments.Any())
                return null;

            HashSet<Segment> visited = new HashSet<Segment>();

            List<Segment> ConnectedList = new List<Segment>(segments);

            for (int i = 0; i < ConnectedList.Count; i++)
            {
                if (!visited.Contains(ConnectedList[i]))
                {
                    // DFS returns true once every segment has been visited, which ends the search.
                    // Otherwise i is reset so the scan restarts at index 0 and the next DFS begins
                    // at the first segment not yet visited. The visited set persists, so each
                    // restart adds at least one segment and the loop ends.
                    if (DFS(i, visited, ConnectedList))
                        break;
                    else
                        i = -1;
                }
            }

            
            ConnectedList = alignSegments(ConnectedList);

            return ConnectedList;
        }

        /// <summary>
        /// Builds a chain in place: the first unvisited segment joined to the current one is moved
        /// to index + 1, and the walk recurses from there. Returns true only when the visited set
        /// covers the whole list. Recursion depth grows with chain length.
        /// </summary>
        static bool DFS(int index, HashSet<Segment> visited, List<Segment> segmentLst)
        {
            Segment currentSegment = segmentLst[index];

            if (currentSegment == null) { return false; }

            visited.Add(currentSegment);

            // Find the next unvisited element connected to the current element
            Segment nextElement = segmentLst.FirstOrDefault(s => Segment.IsJoint(s, currentSegment) && !visited.Contains(s));
            if (nextElement != null)
            {
                // Moving the neighbour next to the current segment is what makes connected
                // segments contiguous in the list.
                int nextIndex = segmentLst.IndexOf(nextElement);
                segmentLst.RemoveAt(nextIndex);
                segmentLst.Insert(index + 1, nextElement);

                // Recursively move on to the next element        
                if (!DFS(index + 1, visited, segmentLst))
                    return false;
            }
            if (visited.Count == segmentLst.Count)
                return true;
            return false;
        }

        /// <summary>
        /// Zero paths give an empty list. A first path with no points ends up as null, because
        /// SortSegments and SimplifySegments return null for empty input.
        /// </summary>
        private static List<Segment> PathsDToSegmentLst(PathsD pathsd)
        {
            List<Segment> segmentLst = new List<Segment>();

            if (pathsd.Count == 0) return segmentLst;
            if (pathsd.Count > 1)
                Trace.WriteLine("Geometry.PathsDToSegmentLst(): pathsD contained more elements than 1 --> this is unexpected");

            PathD path = pathsd[0];

            // Builds a closed ring: each vertex joins the next and the last joins the first, so 4
            // points give 4 segments.
            for (int i = 0; i <= path.Count - 1; i++)
            {
                Point3 p1, p2;

                if (i == path.Count - 1)
                {
                    p1 = new Point3(path[i].x, path[i].y, 0);
                    p2 = new Point3(path[0].x, path[0].y, 0);
                }
                else
                {
                    p1 = new Point3(path[i].x, path[i].y, 0);
                    p2 = new Point3(path[i + 1].x, path[i + 1].y, 0);
                }

                segmentLst.Add(new Segment(p1, p2));
            }

            segmentLst = SortSegments(segmentLst);
            segmentLst = SimplifySegments(segmentLst);

            return segmentLst;
        }

        /// <summary>
        /// Null gives an empty PathsD; an empty list gives one empty path.
        /// </summary>
        private static PathsD SegmentLstToPathsD(List<Segment> segmentLst)
        {
            if (segmentLst == null) return new PathsD(0);

            PathsD subj = new PathsD();
            PathD path = new PathD();
            // Expects segments in chain order, each sharing a point with the previous one. After
            // the first segment adds both ends, each later segment adds whichever end is not the
            // current last point. For example, (0,0)-(1,0) followed by (1,0)-(1,1) yields (0,0),
            // (1,0), (1,1). Z is dropped.
            foreach (var element in segmentLst)
            {
                if (path.Any())
                {
                    var p1 = new PointD(element.P1.X , element.P1.Y );
                    var last1 = path.Last();

                    if (p1.Equals(last1))
                        p1 = new PointD(element.P2.X , element.P2.Y);

                    path.Add(p1);
                }
                else
                {
                    path.Add(new PointD(element.P1.X , element.P1.Y ));
                    path.Add(new PointD(element.P2.X , element.P2.Y ));
                }
                
            }
            subj.Add(path);
            return subj;
        }

        public static List<Segment> Intersect(List<Segment> clip, List<Segment> subject)
        {
            // Null inputs become empty lists. Note the parameter order: clip comes first here but
            // is passed to Clipper second.
            PathsD _clip = SegmentLstToPathsD(clip ?? new List<Segment>());
            PathsD _subject = SegmentLstToPathsD(subject ?? new List<Segment>());

            return PathsDToSegmentLst(Clipper.Intersect(_subject, _clip, FillRule.NonZero, 2));
        }

        /// <summary>
        /// Takes the lowest Z in bottom and the highest Z in top. For example, bottom Z {2, 1} and
        /// top Z {5, 4} give 5 - 1 = 4. Both lists must be non-empty.
        /// </summary>
        public static double getDepthBetweenContours(List<Point3> bottom, List<Point3> top)
        {
            double bottomZ = bottom[0].Z;
            foreach (var p in bottom)
            {
                if(p.Z < bottomZ)
                    bottomZ = p.Z;
            }
            
            
            double topZ = top[0].Z;
            foreach (var p in top)
            {
                if(p.Z > topZ)
                    topZ = p.Z;
            }

            return topZ - bottomZ;
        }

        /// <summary>
        /// Projects each point through Plane.ProjectPoint, keeping the input order.
        /// </summary>
        public static List<Point3> ProjectContourToPlane(Plane plane, List<Point3> contour2D)
        {
            List<Point3> contour3D = new List<Point3>();
            foreach (var p in contour2D)
            {
                var z = p.Z;
                contour3D.Add(plane.ProjectPoint(p));
            }

            return contour3D;
        }

        /// <summary>
        /// Casts a vertical line through the point along +Z. When the plane gives no intersection,
        /// the returned point has every coordinate set to double.MinValue, which callers must test
        /// for.
        /// </summary>
        public static Point3 ProjectPointToPlane(Point3 point, Plane plane)
        {
            Point3 projectedPoint = new Point3(double.MinValue, double.MinValue, double.MinValue);
            Line projectionLine = new Line(point, Vector3.Up());

            Point3 intersectionPoint = plane.IntersectLine(projectionLine);
            if(intersectionPoint !=null)
                projectedPoint = intersectionPoint;
            return projectedPoint;
        }

        //returns Triangles with assigned Indices, that are equal to the Position in the Contour List. 
        //variant of Ear clipping Algo
        public static List<Triangle> TriangulateContour(List<Point3> contour)
        {
            List<Triangle> triangles = new List<Triangle>();
            // Works on a copy; each accepted ear removes its middle vertex from this list.
            List<Point3> towerPoints = new List<Point3>(contour);

            // Turning sense of the contour in XY (shoelace sum); an ear's corner turns the same way.
            double turn = 0;
            // Shoelace sum, twice the signed XY area: positive for counterclockwise, negative for
            // clockwise.
            for (int k = 0; k < towerPoints.Count; k++)
            {
                Point3 p = towerPoints[k], q = towerPoints[(k + 1) % towerPoints.Count];
                turn += p.X * q.Y - q.X * p.Y;
            }

            int i = 0;
            // Each ear removes one point, so n points give n - 2 triangles.
            while (towerPoints.Count > 2)
            {
                i = i % towerPoints.Count;

                int prev = (i - 1 + towerPoints.Count) % towerPoints.Count;
                int next = (i + 1) % towerPoints.Count;

                Point3 A = towerPoints[prev];
                Point3 B = towerPoints[i];
                Point3 C = towerPoints[next];

                // Z component of AB × BC. A matching sign with turn means a convex corner; zero
                // means collinear and is also accepted. Square (0,0),(1,0),(1,1),(0,1) has turn =
                // 2. At i = 0 the corner (0,1),(0,0),(1,0) gives 1, so it is an ear, and the
                // second ear finishes the triangulation.
                double cornerTurn = (B.X - A.X) * (C.Y - B.Y) - (B.Y - A.Y) * (C.X - B.X);
                if (cornerTurn * turn >= 0 && !IsVertexInsideTriangle(A, B, C, towerPoints))
                {
                    Triangle t = new Triangle(A, B, C);
                    // Every point must carry a vertIdx, since reading Value on an empty nullable
                    // throws.
                    t.Indices = new int[] { A.vertIdx.Value, B.vertIdx.Value, C.vertIdx.Value };
                    triangles.Add(t);
                    // Keeping i unchanged makes the next candidate the corner at C, which has slid
                    // into index i.
                    towerPoints.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            return triangles;
        }

        public static List<Triangle> TriangulateSides(List<Point3> top, List<Point3> bottom)
        {
            List<Triangle> sideTri = new List<Triangle>();
            // Contours of different lengths give an empty list rather than throwing.
            if (top.Count != bottom.Count)
                return sideTri;

            // Each quad between bottom[i], bottom[next], top[i] and top[next] is split into two
            // triangles, wrapping from the last point to the first, so n points give 2n triangles.
            // Every point needs a vertIdx.
            for (int i = 0; i < top.Count; i ++)
            {
                int next = (i + 1) % top.Count;
                
                Point3 A = bottom[i];
                Point3 A1 = bottom[next];
                Point3 B = top[i];
                Point3 B1 = top[next];
                
                Triangle t1 = new Triangle(A, B, B1);
                t1.Indices = new int[] { A.vertIdx.Value, B.vertIdx.Value, B1.vertIdx.Value };
                Triangle t2 = new Triangle(A, B1, A1);
                t2.Indices = new int[] { A.vertIdx.Value, B1.vertIdx.Value, A1.vertIdx.Value };
                sideTri.Add(t1);
                sideTri.Add(t2);
            }

            return sideTri;
        }

        // Function to check if any vertex lies inside the triangle formed by A, B, and C
        static bool IsVertexInsideTriangle(Point3 A, Point3 B, Point3 C, List<Point3> contour)
        {
            for (int j = 0; j < contour.Count; j++)
            {
                Point3 point = contour[j];
                // The corners are excluded by reference, so a separate Point3 lying on a corner is
                // still tested and, since edges count as inside, blocks the ear.
                if(!ReferenceEquals(point, A) && !ReferenceEquals(point, B) && !ReferenceEquals(point, C))
                    if (IsPointInsideTriangle(A, B, C, point))
                        return true;
            }
            return false;
        }

        // Function to check if a vertex lies inside the triangle formed by A, B, and C
        static bool IsPointInsideTriangle(Point3 A, Point3 B, Point3 C, Point3 P)
        {
            // Check if the point P is on the same side of each edge of the triangle
            return IsOnSameSide(A, B, C, P) && IsOnSameSide(B, C, A, P) && IsOnSameSide(C, A, B, P);
        }

        // Function to check if point P is on the same side of edge AB as point C
        static bool IsOnSameSide(Point3 A, Point3 B, Point3 C, Point3 P)
        {
            Vector3 crossProduct1 = Vector3.Cross(new Vector3(B.X - A.X, B.Y - A.Y, 0), new Vector3(P.X - A.X, P.Y - A.Y, 0));
            Vector3 crossProduct2 = Vector3.Cross(new Vector3(B.X - A.X, B.Y - A.Y, 0), new Vector3(C.X - A.X, C.Y - A.Y, 0));

            // Only the Z components of the cross products are non-zero, so the dot product is
            // their product. A value >= 0 also accepts P lying on line AB.
            return Vector3.Dot(crossProduct1, crossProduct2) >= 0;
        }

        public static List<Point3> SortPointsClockwise(List<Point3> points)
        {
            if (points.Count < 3)
                throw new ArgumentException("At least three points are required to form a polygon.");

            // Z values must match exactly, with no Epsilon tolerance.
            double zCoordinate = points[0].Z;
            if (points.Any(p => p.Z != zCoordinate))
                throw new ArgumentException("All points must have the same Z coordinate.");

            // The centroid is the plain average of the vertices, not the area centroid.
            double centroidX = points.Average(p => p.X);
            double centroidY = points.Average(p => p.Y);

            // Sort points clockwise based on their angle relative to the centroid
            return points.OrderByDescending(p => Math.Atan2(p.Y - centroidY, p.X - centroidX)).ToList();
        }

        /// <summary>
        /// Even-odd ray casting toward +X, using X and Y only; each edge crossing the horizontal
        /// line through the point on its right toggles inside. The half-open Y test skips
        /// horizontal edges, so the division never sees a zero denominator. An empty contour
        /// returns false.
        /// </summary>
        public static bool IsPointInContour(Point3 point, List<Point3> contour)
        {
            int i, j, nvert = contour.Count;
            bool inside = false;

            for (i = 0, j = nvert - 1; i < nvert; j = i++)
            {
                if (((contour[i].Y > point.Y) != (contour[j].Y > point.Y)) &&
                    (point.X < (contour[j].X-contour[i].X) * (point.Y-contour[i].Y) / (contour[j].Y-contour[i].Y) + contour[i].X))
                    inside = !inside;
            }

            return inside;
        }

        /// <summary>
        /// Builds a new list holding the same Point3 objects in reverse order.
        /// </summary>
        public static List<Point3> ReversePList(List<Point3> original)
        {
            List<Point3> reversed = new List<Point3>();
            for (int i = original.Count - 1; i >= 0; i--)
            {
                reversed.Add(original[i]);
            }
            return reversed;
        }

        public enum SegmentPtEquality
        {
            None = 0,
            S1P1EQS2P2 = 1,
            S1P2EQS2P1  = 2,
            S1P1EQS2P1 = 3,
            S1P2EQS2P2 = 4,
        }
    }
}
