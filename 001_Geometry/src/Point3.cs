/*
 * Mutable 3D point with component-wise operators, in-place rotation and translation, equality
 * within a per-axis tolerance, and conversion to Vector3 and netDxf.Vector3. It also tests
 * membership against Line and Segment, and Segment, Line, Plane and the triangulation all build on
 * these tests. Operators return new instances, while Translate, Round and RotateAroundAxis change
 * the point in place.
 */
using System.Diagnostics.CodeAnalysis;
using netDxf;

namespace Geometry
{
    /// <summary>
    /// Mutable point. Equals uses a per-axis tolerance, so every point has the same hash: points
    /// that compare equal must hash alike.
    /// </summary>
    public class Point3 : IEqualityComparer<Point3>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        /// <summary>
        /// Optional source vertex index. Triangulation copies it from contour points to output
        /// points and casts it to int.
        /// </summary>
        public int? vertIdx { get; set; }

        /// <summary>
        /// readonly fixes only the reference: the coordinates of this shared instance stay
        /// settable. Line.IntersectWithLine returns it directly, and Segment.Invalid uses it for
        /// both endpoints.
        /// </summary>
        public static readonly Point3 Origin = new Point3(0, 0, 0);

        /// <summary>
        /// Marker point with every coordinate at double.MaxValue.
        /// </summary>
        public static Point3 InvalidPoint = new Point3(double.MaxValue, double.MaxValue, double.MaxValue);

        /// <summary>
        /// Component-wise, with no rounding, unlike operator *.
        /// </summary>
        public static Point3 operator -(Point3 v, Point3 w)
        {
            return new Point3(v.X - w.X, v.Y - w.Y, v.Z - w.Z);
        }

        public static Point3 operator +(Point3 v, Point3 w)
        {
            return new Point3(v.X + w.X, v.Y + w.Y, v.Z + w.Z);
        }

        /// <summary>
        /// Rotates the point in place about an axis through the origin, using the axis-angle
        /// rotation matrix. The angle is in degrees, and the axis is normalized here, so a zero
        /// axis gives NaN coordinates. Example: 90° about (0,0,1) turns (1,0,0) into (0,1,0).
        /// </summary>
        public void RotateAroundAxis(double angle, Vector3 axis)
        {
            double length = Math.Sqrt(axis.X * axis.X + axis.Y * axis.Y + axis.Z * axis.Z);
            double kX = axis.X / length;
            double kY = axis.Y / length;
            double kZ = axis.Z / length;

            double theta = angle * (Math.PI / 180.0);
            double cosTheta = Math.Cos(theta);
            double sinTheta = Math.Sin(theta);

            double[] rotationMatrix = new[]
            {
                 cosTheta + kX * kX * (1 - cosTheta),  kX * kY * (1 - cosTheta) - kZ * sinTheta, kX * kZ * (1 - cosTheta) + kY * sinTheta,
                 kY * kX * (1 - cosTheta) + kZ * sinTheta,  cosTheta + kY * kY * (1 - cosTheta),  kY * kZ * (1 - cosTheta) - kX * sinTheta,
                 kZ * kX * (1 - cosTheta) - kY * sinTheta,  kZ * kY * (1 - cosTheta) + kX * sinTheta,  cosTheta + kZ * kZ * (1 - cosTheta)
            };

            double newX = rotationMatrix[0] * this.X + rotationMatrix[1] * this.Y + rotationMatrix[2] * this.Z;
            double newY = rotationMatrix[3] * this.X + rotationMatrix[4] * this.Y + rotationMatrix[5] * this.Z;
            double newZ = rotationMatrix[6] * this.X + rotationMatrix[7] * this.Y + rotationMatrix[8] * this.Z;

            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
        }

        /// <summary>
        /// Scales each coordinate and rounds it to 4 decimals. For example, (1.23456,0,0) * 1 gives
        /// (1.2346,0,0); Segment.ScaleBy and Plane.IntersectLine inherit this rounding.
        /// </summary>
        public static Point3 operator *(Point3 v, double mult)
        {
            double newX = Math.Round(v.X * mult, 4);
            double newY = Math.Round(v.Y * mult, 4);
            double newZ = Math.Round(v.Z * mult, 4);
            return new Point3(newX, newY, newZ);
        }

        public Point3(double X, double Y, double Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }

        public Point3(Vector3 v)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }

        /// <summary>
        /// First snaps values within Utils.Epsilon to exactly 0, then rounds each axis to
        /// Utils.Precision digits.
        /// </summary>
        public void Round()
        {
            if (Math.Abs(X) < Utils.Epsilon)
                X = 0;
            if (Math.Abs(Y) < Utils.Epsilon)
                Y = 0;
            if (Math.Abs(Z) < Utils.Epsilon)
                Z = 0;
            X = Math.Round(X, Utils.Precision);
            Y = Math.Round(Y, Utils.Precision);
            Z = Math.Round(Z, Utils.Precision);
        }

        public Point3 Clone()
        {
            return new Point3(X, Y, Z);
        }

        public override string ToString()
        {
            // The "#.####" format prints a zero coordinate as an empty string, so the origin
            // appears as "(, , )".
            return "(" + X.ToString("#.####") + ", " + Y.ToString("#.####") + ", " + Z.ToString("#.####") + ")";
        }

        public override bool Equals(object? obj)
        {
            if (null == obj || !(obj is Point3))
                return false;
            Point3? p = obj as Point3;
            if (p == null)
                return false;
            return Equals(this, p);
        }

        /// <summary>
        /// Inclusive per-axis tolerance, which is not transitive: a can equal b and b equal c while
        /// a differs from c. Two nulls are equal.
        /// </summary>
        public bool Equals(Point3 x, Point3 y)
        {
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;
            double xPos = Math.Abs(x.X - y.X);
            double yPos = Math.Abs(x.Y - y.Y);
            double zPos = Math.Abs(x.Z - y.Z);

            if (xPos <= Utils.Epsilon && yPos <= Utils.Epsilon && zPos <= Utils.Epsilon)
                return true;

            return false;
        }

        public double GetDistance(Point3 otherPoint)
        {
            Vector3 tempVector = new Vector3(this, otherPoint);
            return tempVector.GetLength();
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public int GetHashCode([DisallowNull] Point3 p)
        {
            return 0;
        }

        public void Translate(Vector3 vTranslate)
        {
            X += vTranslate.X;
            Y += vTranslate.Y;
            Z += vTranslate.Z;
        }

        /// <summary>
        /// Leaves this point unchanged and returns a moved copy.
        /// </summary>
        public void Translate(Vector3 vTranslate, out Point3 translated)
        {
            translated = new Point3(X + vTranslate.X, Y + vTranslate.Y, Z + vTranslate.Z);
        }

        /// <summary>
        /// Z of the 2D cross product OA×OB in the XY plane, positive for a counter-clockwise turn.
        /// Example: O(0,0), A(1,0) and B(0,1) give 1.
        /// </summary>
        public static double crossProduct(Point3 O, Point3 A, Point3 B)
        {
            return (A.X - O.X) * (B.Y - O.Y) - (A.Y - O.Y) * (B.X - O.X);
        }

        /// <summary>
        /// A point strictly between the endpoints is on the line and no farther than Length from
        /// either end. Points beyond an end fail one of the two distance tests.
        /// </summary>
        public bool OnSegment(Segment s)
        {
            Vector3 vecP1 = new Vector3(s.P1, this);
            Vector3 vecP2 = new Vector3(s.P2, this);

            // Check if point is on the start or end point
            if (this.Equals(s.P1) || this.Equals(s.P2))
                return true;
            if (this.OnLine(s.GetLine()) && vecP1.GetLength() <= s.Length && vecP2.GetLength() <= s.Length)
                return true;
            else return false;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(X, Y, Z);
        }

        /// <summary>
        /// Adds the optional offset before converting to the netDxf type.
        /// </summary>
        public netDxf.Vector3 ToNetDxfVector3(Vector3? vTranslate = null)
        {
            return vTranslate == null ? new netDxf.Vector3(X, Y, Z) : new netDxf.Vector3(X + vTranslate.X, Y + vTranslate.Y, Z + vTranslate.Z);
        }

        /// <summary>
        /// When the point coincides with LinePoint, the zero vector is replaced by LineVec so the
        /// parallel test passes. Otherwise the vector to LinePoint may point along or against the
        /// direction.
        /// </summary>
        public bool OnLine(Line line)
        {
            Vector3 tempVec = new Vector3(this, line.LinePoint);
            if (tempVec.Equals(Vector3.NullVec))
                tempVec += line.LineVec;

            if (tempVec.isNegativeTo(line.LineVec) || tempVec.isParallelTo(line.LineVec))
            {
                return true;
            }
            else return false;
        }
    }
}
