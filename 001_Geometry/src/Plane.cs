/*
 * Plane in the form n·x = D, where the Normal setter always stores a normalized n, so D is
 * measured along a unit normal. The class intersects segments and lines, projects points
 * vertically onto the plane and measures signed distance. Intersection misses return null, while
 * ProjectPoint throws when the plane is vertical.
 */
using System.Diagnostics;

namespace Geometry
{
    public class Plane
    {
        /// <summary>
        /// The plane z = 0.
        /// </summary>
        public static readonly Plane XY = new Plane(new Vector3(0, 0, 1), 0);

        private Vector3 _normal;
        /// <summary>
        /// Normalizing on every assignment is what lets the other methods treat n·x - D as a true
        /// distance.
        /// </summary>
        public Vector3 Normal { get { return _normal; } set { this._normal = value.Normalized(); } }
        public double D { get; set; }

        /// <summary>
        /// Creates a plane, with normalized normal vecotr
        /// </summary>
        public Plane(Vector3 vNorm, double d)
        {
            this.Normal = vNorm;
            this.D = d;
        }

        /// <summary>
        /// D is the unit normal dotted with the point. Example: point (0,0,5) and normal (0,0,2)
        /// give D = 5.
        /// </summary>
        public static Plane FromPointAndNormal(Point3 point, Vector3 normal)
        {
            double d = Vector3.Dot(normal.Normalized(), point.ToVector3());
            return new Plane(normal, d);
        }

        /// <summary>
        /// Moves the plane along its normal by direction times distance; the sign of direction
        /// picks the side.
        /// </summary>
        public void ShiftAlongNormal(double distance, int direction)
        {
            D += direction * distance;
        }
        /// <summary>
        /// p0 = n·D is the plane point closest to the origin. With dir = P2 - P1, t = n·(p0 - p) /
        /// n·dir puts the hit at p + t·dir. The method returns null when the segment is parallel to
        /// the plane (|n·dir| ≤ 1e-9) or when the hit falls outside the segment.
        /// </summary>
        public Point3 IntersectSegment(Segment s)
        {
            Point3 p = s.P1;
            Vector3 dir = s.vDirection;
            Vector3 n = this.Normal;
            Point3 p0 = new Point3(this.Normal.X * D, this.Normal.Y * D, this.Normal.Z * D);
            Vector3 diff = new Vector3(p0.X - p.X, p0.Y - p.Y, p0.Z - p.Z);
            double upper = n * diff;
            double under = n * dir;
            if (Math.Abs(under) > 1e-9)
            {
                double t = upper / under;

                Point3 intersection = new Point3(p.X + dir.X * t, p.Y + dir.Y * t, p.Z + dir.Z * t);
                if (Segment.OnSegment(s, intersection))
                {
                    return intersection;
                }
            }
            return null!;
        }

        /// <summary>
        /// Moves the point along Z only, keeping X and Y. t = -(n·p - D) / n_z, so for the plane z
        /// = 5 the point (1,2,0) gives t = 5 and the result (1,2,5).
        /// </summary>
        public Point3 ProjectPoint(Point3 point2D)
        {
            Vector3 zVec = new Vector3(0, 0, 1);

            Vector3 targetPoint = new Vector3(point2D);

            double denominator = Vector3.Dot(Normal, zVec);

            if (Math.Abs(denominator) < 1e-6)
                throw new InvalidOperationException("The line is parallel to the plane and does not intersect.");

            double t = -((Vector3.Dot(Normal, targetPoint) - D) / denominator);

            Point3 projected = new Point3(targetPoint + zVec * t);

            if (projected.Z < 0)
                Trace.WriteLine("szar");

            return projected;
        }


        /// <summary>
        /// Gives t = (D - n·P) / (n·d) along the line's direction. The offset goes through Point3 *
        /// double, which rounds it to 4 decimals.
        /// </summary>
        public Point3 IntersectLine(Line line)
        {
            double denominator = Vector3.Dot(Normal, line.LineVec);

            if (Math.Abs(denominator) < Utils.Epsilon)
                return null!;

            double numerator = -(Vector3.Dot(Normal, line.LinePoint.ToVector3()) - D);

            double t = numerator / denominator;

            return line.LinePoint + (line.LineVec.ToPoint3() * t);
        }

        public override string ToString()
        {
            return "normal: " + this.Normal.ToString() + "D: " + D.ToString();
        }

        /// <summary>
        /// Positive on the side the normal points to, and zero on the plane.
        /// </summary>
        public double SignedDistanceToPoint(Point3 point)
        {
            return Vector3.Dot(Normal, point.ToVector3()) - D;
        }

        /// <summary>
        /// Returns the same point as p0 in IntersectSegment: the normal scaled by D.
        /// </summary>
        public Point3 PointOnPlane()
        {
            if (this.Normal.GetLength() == 0){
                throw new InvalidOperationException("The normal vector of the plane is zero, so the plane is not well-defined.");
            }
            return (Normal.Normalized() * D).ToPoint3();
        }

    }
}
