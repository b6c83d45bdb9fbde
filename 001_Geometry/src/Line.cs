/*
 * Infinite line kept as a base point and a direction vector that is not normalized. Equality, the
 * parallel test, intersection and projection rely on Point3.OnLine and the Vector3 helpers.
 */
namespace Geometry
{
    public class Line
    {
        public Point3 LinePoint;
        public Vector3 LineVec;

        public Line(Segment segment)
        {
            LinePoint = segment.P1;
            LineVec = segment.vDirection;
        }

        public static Line From2Points(Point3 p1, Point3 p2)
        {
            Vector3 lineVec = new Vector3(p1, p2);
            return new Line(p1, lineVec);
        }

        /// <summary>
        /// Two lines are equal when the other's base point lies on this line and their directions
        /// are parallel. Different base points or direction lengths on the same geometric line
        /// therefore compare equal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (!(obj is Line)) return false;
            Line l = obj as Line;
            if (l == null)
                return false;
            if (l.LinePoint.OnLine(this) && l.LineVec.isParallelTo(this.LineVec))
                return true;
            return false;
        }

        public Line(Point3 linePoint, Vector3 lineVec)
        {
            LinePoint = linePoint;
            LineVec = lineVec;
        }

        public bool IsParallelTo(Line other)
        {
            if (LineVec.isParallelTo(other.LineVec)) return true;
            return false;
        }

        /// <summary>
        /// With u from the other base point to this one, the lines meet only when u·(d2×d1) is near
        /// zero (coplanar) and d2×d1 is nonzero (not parallel). Then s = ((u×d1)·(d2×d1)) /
        /// |d2×d1|², and the hit is the other base point plus s·d2. The math runs in float, so
        /// precision is single. On failure the method returns false with the shared Point3.Origin.
        /// </summary>
        public bool IntersectWithLine(Line line, out Point3 intersection)
        {
            Vector3 u = new Vector3(this.LinePoint - line.LinePoint);
            Vector3 cross = Vector3.Cross(line.LineVec, this.LineVec);
            Vector3 cross2 = Vector3.Cross(u, this.LineVec);
            if (MathF.Abs((float)(u * cross)) < Utils.Epsilon && cross.sqrMagnitude() > Utils.Epsilon)
            {
                float s = (float)(cross2 * cross) / (float)cross.sqrMagnitude();
                intersection = line.LinePoint + new Point3(line.LineVec * (double)s);
                intersection.Round();
                return true;
            }
            intersection = Point3.Origin;
            return false;
        }

        /// <summary>
        /// Adds LinePoint + LineVec only to build a unit direction. The result is LinePoint plus
        /// that unit vector scaled by its dot product with (target - LinePoint). Example: base
        /// (0,0,0), direction (2,0,0) and target (3,4,0) give a scalar of 3, so the result is
        /// (3,0,0).
        /// </summary>
        public Point3 Project(Point3 target)
        {
            Point3 lineEnd = this.LinePoint;
            lineEnd.Translate(this.LineVec, out var translated);
            Vector3 unitVec = new Vector3(lineEnd, translated).Normalized();
            Vector3 vecToTarget = new Vector3(target - this.LinePoint);
            var scalarProjection = Vector3.Dot(unitVec, vecToTarget);
            Point3 vectorProjection = (unitVec * scalarProjection).ToPoint3();

            return lineEnd + vectorProjection;
        }

        public override string ToString()
        {
            return "linePoint: " + LinePoint.ToString() + ", LineVec: " + LineVec.ToString();
        }

        /// <summary>
        /// Forcing the foot's Z to p's Z makes the returned line level, running from p toward the
        /// foot. If p lies on the line, its direction is the zero vector.
        /// </summary>
        public Line PerpendicularFrom(Point3 p)
        {
            Point3 projected = this.Project(p);
            projected.Z = p.Z;
            return Line.From2Points(p, projected);
        }
    }
}
