using System;
using System.Linq;
using EvvaLio;
using System.Drawing;
using System.Numerics;
using Svg;

namespace GEOM
    {
    /// <summary>
    /// A segment between two points. Its intersections are those of the line through them.
    /// </summary>
    public class Line
        {
        public Vector startPt;
        public Vector endPt;
        public Line(Vector sp, Vector ep)
            {
            startPt = sp;
            endPt = ep;
            }
        public Line(PointF sp, PointF ep)
            {
            startPt = sp.toV();
            endPt = ep.toV();
            }
        public Line(PointF sp, Vector ep)
            {
            startPt = sp.toV();
            endPt = ep;
            }
        public static Line operator +(Line v, Vector w)
            {
            return new Line(v.startPt + w, v.endPt + w);
            }

        public static Line operator -(Line v, Vector w)
            {
            return new Line(v.startPt - w, v.endPt - w);
            }
        public Line translate(Vector v)
            {
            return new Line(startPt + v, endPt + v);
            }
        /// <summary>
        /// Without offsv the line is moved perpendicular to itself, rotated +90 degrees, by dist.
        /// With offsv it is moved along offsv's direction, scaled to length dist.
        /// </summary>
        public Line offset(float dist, Vector offsv = null)
            {
            if (offsv == null)
                {
                Vector offset = (endPt - startPt).normal() * dist;
                offset = offset.rotateBy(Math.PI / 2);
                return new Line(startPt + offset, endPt + offset);
                }
            else
                {
                Vector offset = offsv.normal() * dist;
                return new Line(startPt + offset, endPt + offset);
                }

            }

        public Vector inters(Line other, string mesg = null)
            {
            // The initial value is overwritten by the out parameter. On a miss the caller gets a
            // zero vector (new Vector), not other.startPt.
            Vector p0 = other.startPt;

            bool inters = LineSegment.LineSegementsIntersect(startPt, endPt, other.startPt, other.endPt, out p0);
            if (!inters) LoggerX.Log("{0} NO INTERSECTION.3!!", mesg != null ? mesg : "");
            if (!inters) LoggerX.Log("other line {0},{1} to {2},{3}", other.startPt.X, other.startPt.Y, other.endPt.X, other.endPt.Y);
            if (!inters) LoggerX.Log("this line  {0},{1} to {2},{3}", startPt.X, startPt.Y, endPt.X, endPt.Y);
            return p0;

            }
        public Vector inters(XLine other, string mesg = null)
            {
            Vector p0;

            // The XLine is passed as the segment startPt..startPt+direction, whose line is the
            // XLine itself.
            bool inters = LineSegment.LineSegementsIntersect(startPt, endPt, other.startPt, other.startPt + other.direction, out p0);
            if (!inters) LoggerX.Log("{0} NO INTERSECTION.4!!", mesg != null ? mesg : "");
            return p0;

            }



        }
    /// <summary>
    /// A line given as a start point and a direction vector. The intersect calls use the whole
    /// line, not only the span from startPt to startPt+direction.
    /// </summary>
    public class XLine
        {
        public Vector startPt;
        public Vector direction;
        public XLine(Line li)
            {
            startPt = li.startPt;
            direction = li.endPt - li.startPt;
            }
        public static XLine Vertical(Vector p)
            {
            return new XLine(p, Vector.YAxis);
            }
        public static XLine Horizontal(Vector p)
            {
            return new XLine(p, Vector.XAxis);

            }
        public static XLine Vertical(PointF p)
            {
            return new XLine(p, Vector.YAxis);
            }
        public static XLine Horizontal(PointF p)
            {
            return new XLine(p, Vector.XAxis);

            }
        public static XLine Vertical(float xcord)
            {
            return new XLine(new PointF(xcord, 0), Vector.YAxis);
            }
        public static XLine Horizontal(float ycord)
            {
            return new XLine(new PointF(0, ycord), Vector.XAxis);

            }
        public XLine(Vector sp, Vector bdir)
            {
            startPt = sp;
            direction = bdir;
            }
        public XLine(PointF sp, Vector bdir)
            {
            startPt = sp.toV();
            direction = bdir;
            }

        public Vector inters(Line other, string mesg = null)
            {
            Vector p0;

            bool inters = LineSegment.LineSegementsIntersect(startPt, startPt + direction, other.startPt, other.endPt, out p0);
            if (!inters) LoggerX.Log("{0} NO INTERSECTION.1!!", mesg != null ? mesg : "");
            return p0;

            }
        public Vector inters(XLine other, string mesg = null)
            {
            Vector p0;

            bool inters = LineSegment.LineSegementsIntersect(startPt, startPt + direction, other.startPt, other.startPt + other.direction, out p0);
            if (!inters) LoggerX.Log("{0} NO INTERSECTION.2!!", mesg != null ? mesg : "");
            return p0;

            }

        }




    public static class Extensions
        {
        /// <summary>
        /// Absolute tolerance used by IsZero. It is far smaller than float precision, so in
        /// practice it only catches near-exact zeros.
        /// </summary>
        private const double Epsilon = 1E-10;

        public static bool IsZero(this float d)
            {
            return Math.Abs(d) < Epsilon;
            }
        }

    public class LineSegment
        {

        /// <summary>
        /// Intersection of the lines through p-p2 and q-q2, found with the cross-product parameters
        /// t and u, which are not limited to the segments.
        /// Collinear overlaps count only when considerOverlapAsIntersect is set, and even then the
        /// returned point stays zero.
        /// </summary>
        public static bool LineSegementsIntersect(Vector p, Vector p2, Vector q, Vector q2,
            out Vector intersection,
            bool considerOverlapAsIntersect = false)
            {

            intersection = new Vector();
            var r = p2 - p;
            var s = q2 - q;
            var rxs = r.Cross(s);
            var qpxr = (q - p).Cross(r);

            // If r x s = 0 and (q - p) x r = 0, then the two lines are collinear.
            if (rxs.IsZero() && qpxr.IsZero())
                {
                // 1. If either  0 <= (q - p) * r <= r * r or 0 <= (p - q) * s <= * s
                // then the two lines are overlapping,
                if (considerOverlapAsIntersect)
                    if ((0 <= (q - p) * r && (q - p) * r <= r * r) || (0 <= (p - q) * s && (p - q) * s <= s * s))
                        return true;

                // 2. If neither 0 <= (q - p) * r = r * r nor 0 <= (p - q) * s <= s * s
                // then the two lines are collinear but disjoint.
                // No need to implement this expression, as it follows from the expression above.
                return false;
                }

            // 3. If r x s = 0 and (q - p) x r != 0, then the two lines are parallel and non-intersecting.
            if (rxs.IsZero() && !qpxr.IsZero())
                return false;

            // t = (q - p) x s / (r x s)
            var t = (q - p).Cross(s) / rxs;

            // u = (q - p) x r / (r x s)

            var u = (q - p).Cross(r) / rxs;

            // 4. If r x s != 0 the two lines meet at the point p + t r = q + u s.
            if (!rxs.IsZero())
            // We can calculate the intersection point using either t or u.
                {
                intersection = p + t * r;
                return true;
                }

            return false;
            }
        }

    public static class angH
        {
        public static float Deg(float rad)     // radians to degrees
            {
            return (float)(rad * 180.0 / Math.PI);
            }


        public static double Deg(double rad)
            {
            return rad * 180.0 / Math.PI;
            }


        public static float Rad(float deg)     // degrees to radians
            {
            return (float)(deg * Math.PI / 180.0);
            }

        public static double Rad(double deg)
            {
            return deg * Math.PI / 180.0;
            }
        /// <summary>
        /// converts an angle to a visible direction 
        /// </summary>
        public static Vector2 visVect(float radang)
            {
            float txtang = vistxt(radang);

            return new Vector2((float)Math.Cos(txtang), (float)Math.Sin(txtang));


            }
        /// <summary>
        /// Flips an angle by pi so text drawn along that direction is not upside down. b (0.35 rad)
        /// shifts the flip thresholds away from exactly vertical. The comparisons are ordered, so
        /// the first matching range wins.
        /// </summary>
        public static float vistxt(float radang)
            {
            float b = 0.35f;
            float halfc = (float)(Math.PI);
            if (radang < b - halfc / 2) return radang + halfc;
            if (radang > b + 3 * halfc / 2) return radang;
            if (radang > halfc - b) return radang - halfc;
            if (radang > halfc / 2 + b) return radang + halfc;
            return radang;
            }

        }

    }
