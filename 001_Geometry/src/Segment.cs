/*
 * Segment from P1 to P2 that caches its direction P2 - P1 and its length. The constructor and
 * ScaleBy recompute both, and Reverse recomputes the direction. Translate moves the endpoint
 * objects in place, which changes neither value but also moves any other segment sharing those
 * objects. The relation tests (containment, IsJoint, SharesLine, TryMerge, IntersectWith) are all
 * built on tolerant Point3 equality and on-segment checks.
 */
namespace Geometry
{
    public class Segment
    {
        public Point3 P1 { get; set; }
        public Point3 P2 { get; set; }
        public Vector3 vDirection { get; set; }
        public double Length { get; set; }


        /// <summary>
        /// Zero-length segment at the shared origin instance, used as TryMerge's failure output.
        /// </summary>
        public static Segment Invalid = new Segment(Point3.Origin, Point3.Origin);

        public Segment(Point3 p1, Point3 p2)
        {
            this.P1 = p1;
            this.P2 = p2;
            this.vDirection = new Vector3(p1, p2);
            CalculateLength();
        }

        private void CalculateLength()
        {
            Length = Math.Sqrt(Math.Pow(P1.X - P2.X, 2) + Math.Pow(P1.Y - P2.Y, 2) + Math.Pow(P1.Z - P2.Z, 2));
        }

        public Segment Clone()
        {
            Point3 clonedP1 = P1.Clone();
            Point3 clonedP2 = P2.Clone();

            return new Segment(clonedP1, clonedP2);
        }

        /// <summary>
        /// Swaps the endpoints and rebuilds the direction; the length stays valid because it does
        /// not depend on order.
        /// </summary>
        public void Reverse()
        {
            Point3 tempPoint = P1.Clone();

            P1 = P2;
            P2 = tempPoint;
            vDirection = new Vector3(P1, P2);
        }

        /// <summary>
        /// Checks if the argument's points are on the segments line and it both points are between its end points
        /// </summary>
        public bool ContainsSegment(Segment s)
        {
            if (s.P1.OnSegment(this) && s.P2.OnSegment(this))
                return true;
            return false;
        }

        /// <summary>
        /// Returns this segment's endpoint that matches one of the other's, with P1 checked first.
        /// Returns null when the segments are not joint.
        /// </summary>
        public Point3 CommonPoint(Segment other)
        {
            if (!Segment.IsJoint(this, other))
                return null!;
            bool s_sp1 = this.P1.Equals(other.P2) && !this.P2.OnSegment(other);
            bool s_ep1 = this.P2.Equals(other.P1) && !this.P1.OnSegment(other);
            bool s_sp2 = this.P1.Equals(other.P1) && !this.P2.OnSegment(other);
            bool s_ep2 = this.P2.Equals(other.P2) && !this.P1.OnSegment(other);

            if ((s_sp2 || s_sp1))
                return P1;
            else if (s_ep2 || s_ep1)
                return P2;

            return null!;
        }

        /// <summary>
        /// A segment containing the other is not joint. Otherwise they are joint when one of s1's
        /// endpoints equals one of s2's and s1's other end is not on s2. Example: (0,0)-(1,0) and
        /// (1,0)-(2,0) are joint; (0,0)-(2,0) and (1,0)-(2,0) are not.
        /// </summary>
        public static bool IsJoint(Segment s1, Segment s2)
        {
            if (s1.ContainsSegment(s2) || s2.ContainsSegment(s1))
                return false;

            bool s1_sp2 = s1.P1.Equals(s2.P2) && !s1.P2.OnSegment(s2);
            bool s1_ep2 = s1.P2.Equals(s2.P1) && !s1.P1.OnSegment(s2);
            bool s1_sp = s1.P1.Equals(s2.P1) && !s1.P2.OnSegment(s2);
            bool s1_ep = s1.P2.Equals(s2.P2) && !s1.P1.OnSegment(s2);

            if (s1_sp || s1_sp2 || s1_ep2 || s1_ep)
                return true;
            return false;
        }

        /// <summary>
        /// Goes through to the referenced segment's line equatibility
        /// </summary>
        public bool SharesLine(Segment other)
        {
            if (GetLine().Equals(other.GetLine()))
                return true;
            return false;
        }

        /// <summary>
        /// Besides matching an endpoint, a point counts when its vector from P1 is collinear with
        /// the direction, no longer than the segment and not opposite to it.
        /// </summary>
        public static bool OnSegment(Segment s, Point3 p)
        {
            if (p.Equals(s.P1) || p.Equals(s.P2))
                return true;
            Vector3 vecSP = new Vector3(p.X - s.P1.X, p.Y - s.P1.Y, p.Z - s.P1.Z);
            if (Vector3.isColinear(vecSP, s.vDirection) && s.Length >= vecSP.GetLength() && !vecSP.isNegativeTo(s.vDirection))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires a joint on a shared line and spans the two unshared endpoints. Example:
        /// (0,0)-(1,0) and (1,0)-(3,0) take the s1.P2 == s2.P1 branch and give (0,0)-(3,0).
        /// </summary>
        public static bool TryMerge(Segment s1, Segment s2, out Segment merged)
        {
            merged = Segment.Invalid;
            if (!Segment.IsJoint(s1, s2) || !s1.SharesLine(s2))
                return false;

            if (s1.P1.Equals(s2.P1))
            {
                merged = new Segment(s1.P2, s2.P2);
            }
            else if (s1.P1.Equals(s2.P2))
            {
                merged = new Segment(s1.P2, s2.P1);
            }
            else if (s1.P2.Equals(s2.P1))
            {
                merged = new Segment(s1.P1, s2.P2);
            }
            else if (s1.P2.Equals(s2.P2))
            {
                merged = new Segment(s1.P1, s2.P1);
            }
            else return false;

            return true;
        }

        public void Translate(Vector3 vTranslate)
        {
            this.P1.Translate(vTranslate);
            this.P2.Translate(vTranslate);
        }

        /// <summary>
        /// Intersects the infinite lines first, then keeps the hit only if it lies on both
        /// segments. Parallel and collinear pairs return false.
        /// </summary>
        public bool IntersectWith(Segment segment, out Point3 intersection)
        {
            intersection = Point3.Origin;
            if (this.GetLine().IntersectWithLine(segment.GetLine(), out var tIntersection))
            {
                if (Segment.OnSegment(this, tIntersection) && Segment.OnSegment(segment, tIntersection))
                {
                    intersection = tIntersection;
                    return true;
                }
                else return false;
            }
            return false;
        }

        /// <summary>
        /// Tolerant equality that ignores direction. This is an overload, not an override, so it
        /// runs only when the argument has type Segment, as it does in Triangle.isAdjacentTo.
        /// </summary>
        public bool Equals(Segment? s)
        {
            if (s == null)
                return false;

            if (s.P1.Equals(P1) && s.P2.Equals(P2) || s.P1.Equals(P2) && s.P2.Equals(P1))
                return true;

            return false;
        }

        public Line GetLine()
        {
            return new Line(this.P1, this.vDirection);
        }

        public override string ToString()
        {
            return "p1: " + "(" + this.P1.X + ", " + this.P1.Y + ", " + this.P1.Z + "), "
                    + "p2: " + "(" + this.P2.X + ", " + this.P2.Y + ", " + this.P2.Z + ")";
        }

        /// <summary>
        /// Scales both endpoints about the origin, rounded to 4 decimals. Because the operator
        /// returns new points, this segment stops sharing its endpoints with others.
        /// </summary>
        public void ScaleBy(double scaling)
        {
            P1 *= scaling;
            P2 *= scaling;
            vDirection = new Vector3(P1, P2);
            CalculateLength();
        }
    }
}
