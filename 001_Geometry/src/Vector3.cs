/*
 * A mutable double-precision 3D vector with arithmetic operators, dot and cross products, and
 * length and normalization. Equals compares each component within Utils.Epsilon, and the colinear,
 * perpendicular, parallel and opposite tests build on Cross, Dot, Normalized and that Equals.
 * TransformByMatrix4 applies a netDxf Matrix4 to the vector as a homogeneous point.
 */
using System;
using System.Diagnostics;
using netDxf;

namespace Geometry;

public class Vector3
{
    public static readonly Vector3 NullVec = new Vector3(0, 0, 0);
    public static readonly Vector3 UnitX = new Vector3(1, 0, 0);
    public static readonly Vector3 UnitY = new Vector3(0, 1, 0);
    public static readonly Vector3 UnitZ = new Vector3(0, 0, 1);
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    public Vector3(Double X, Double Y, Double Z)
    {
        this.X = X;
        this.Y = Y;
        this.Z = Z;
    }

    public Vector3(Point3 p)
    {
        this.X = p.X;
        this.Y = p.Y;
        this.Z = p.Z;
    }

    public Vector3(Point3 from, Point3 to)
    {
        this.X = to.X - from.X;
        this.Y = to.Y - from.Y;
        this.Z = to.Z - from.Z;
    }

    public static Vector3 Up()
    {
        return new Vector3(0, 0, 1);
    }

    public static Vector3 operator -(Vector3 v, Vector3 w)
    {
        return new Vector3(v.X - w.X, v.Y - w.Y, v.Z - w.Z);
    }

    public static Vector3 operator +(Vector3 v, Vector3 w)
    {
        return new Vector3(v.X + w.X, v.Y + w.Y, v.Z + w.Z);
    }

    /// <summary>
    /// Vector times vector is the dot product; vector times double scales each component.
    /// </summary>
    public static double operator *(Vector3 v, Vector3 w)
    {
        return (v.X * w.X + v.Y * w.Y + v.Z * w.Z);
    }

    public static Vector3 operator *(Vector3 v, double mult)
    {
        return new Vector3(v.X * mult, v.Y * mult, v.Z * mult);
    }

    public static Vector3 operator /(Vector3 v, double div)
    {
        return new Vector3(v.X / div, v.Y / div, v.Z / div);
    }

    public Vector3 Copy()
    {
        return new Vector3(X, Y, Z);
    }

    public static double GetDistance(Point3 a, Point3 b)
    {
        Vector3 v = new Vector3(a, b);

        return v.GetLength();
    }

    /// <summary>
    /// Uses &lt;= Epsilon, unlike IsZero's &lt;, so 0.001 becomes 0 here.
    /// </summary>
    public void RoundSmallComponents()
    {
        if (Math.Abs(X) <= Utils.Epsilon)
            X = 0;
        if (Math.Abs(Y) <= Utils.Epsilon)
            Y = 0;
        if (Math.Abs(Z) <= Utils.Epsilon)
            Z = 0;
    }

    public double GetLength()
    {
        return Math.Sqrt(Math.Pow(this.X, 2) + Math.Pow(this.Y, 2) + Math.Pow(this.Z, 2));
    }

    public static Vector3 Cross(Vector3 a, Vector3 b)
    {
        double x = a.Y * b.Z - a.Z * b.Y;
        double y = a.Z * b.X - a.X * b.Z;
        double z = a.X * b.Y - a.Y * b.X;

        return new Vector3(x, y, z);
    }

    public static double Dot(Vector3 a, Vector3 b)
    {
        return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    }

    /// <summary>
    /// Z component of the XY cross product; Z is ignored. Positive when w turns counterclockwise
    /// from v.
    /// </summary>
    public static double Cross2d(Vector3 v, Vector3 w)
    {
        return v.X * w.Y - v.Y * w.X;
    }

    /// <summary>
    /// A zero-length vector divides by zero, giving NaN components.
    /// </summary>
    public Vector3 Normalized()
    {
        double length = GetLength();

        return new Vector3(this.X / length, this.Y / length, this.Z / length);
    }

    public bool IsNormalized()
    {
        if (Math.Abs(this.GetLength() - 1) < Utils.Epsilon)
            return true;
        return false;
    }

    private static bool isNullVector(Vector3 v)
    {
        if (Math.Abs(v.X) <= Utils.Epsilon && Math.Abs(v.Y) <= Utils.Epsilon && Math.Abs(v.Z) <= Utils.Epsilon)
            return true;
        return false;
    }

    public static bool isColinear(Vector3 a, Vector3 b)
    {
        // The tolerance is absolute, so the result depends on scale. (0.01,0,0) and (0,0.01,0)
        // count as colinear, since the cross Z is 0.0001, while (1000,0,0) and (1000,0.01,0) do
        // not, since the cross Z is 10. Opposite directions also count.
        if (isNullVector(Cross(a, b)))
            return true;
        return false;
    }

    public static bool isPerpendicular(Vector3 a, Vector3 b)
    {
        if (Math.Abs(Dot(a, b)) < Utils.Epsilon)
            return true;
        return false;
    }

    /// <summary>
    /// Treats the vector as a point with w = 1, so M14, M24 and M34 translate it. Each component is
    /// then divided by the resulting w, and the vector is logged before and after.
    /// </summary>
    public void TransformByMatrix4(Matrix4 transformation)
    {
        Trace.WriteLine("vector: " + this.ToString());
        double w = 1;
        double tmpX = transformation.M11 * this.X + transformation.M12 * this.Y + transformation.M13 * this.Z +
                      transformation.M14 * w;
        double tmpY = transformation.M21 * this.X + transformation.M22 * this.Y + transformation.M23 * this.Z +
                      transformation.M24 * w;
        double tmpZ = transformation.M31 * this.X + transformation.M32 * this.Y + transformation.M33 * this.Z +
                      transformation.M34 * w;
        double tmpW = transformation.M41 * this.X + transformation.M42 * this.Y + transformation.M43 * this.Z +
                      transformation.M44 * w;
        this.X = tmpX / tmpW;
        this.Y = tmpY / tmpW;
        this.Z = tmpZ / tmpW;
        Trace.WriteLine("transformed to: " + this.ToString());
    }

    public bool isNegativeTo(Vector3 v)
    {
        Vector3 thisNorm = this.Normalized();
        Vector3 vNorm = v.Normalized();

        // Opposite unit vectors sum to about zero, e.g. (2,0,0) and (-5,0,0) give (1,0,0) +
        // (-1,0,0).
        if ((thisNorm + vNorm).Equals(NullVec))
            return true;
        return false;
    }

    public Point3 ToPoint3()
    {
        return new Point3(X, Y, Z);
    }

    public override String ToString()
    {
        return "(" + X.ToString() + "; " + Y.ToString() + "; " + Z.ToString() + ")";
    }

    internal double sqrMagnitude()
    {
        // Squared length without the square root.
        return Math.Pow(X, 2) + Math.Pow(Y, 2) + Math.Pow(Z, 2);
    }

    public static Vector3 GetVector(Point3 from, Point3 to)
    {
        return new Vector3(to.X - from.X, to.Y - from.Y, to.Z - from.Z);
    }

    
    public static double AngleBetween(Vector3 v1, Vector3 v2)
    {
        double dotProduct = Dot(v1, v2);
        double lengthProduct = v1.GetLength() * v2.GetLength();
        
        // Only an exact zero length throws.
        if (lengthProduct == 0)
            throw new InvalidOperationException("Cannot calculate angle with a zero-length vector.");

        // Winkel in Radiant
        double angleInRadians = Math.Acos(Math.Clamp(dotProduct / lengthProduct, -1.0, 1.0));

        // Winkel in Grad konvertieren
        double angleInDegrees = angleInRadians * (180 / Math.PI);

        return angleInDegrees;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is Vector3))
            return false;

        Vector3? v2 = obj as Vector3;
        if (v2 == null)
            return false;

        // Tolerance equality, so it is not transitive across chains of near-equal vectors.
        if (Math.Abs(this.X - v2.X) < Utils.Epsilon && Math.Abs(this.Y - v2.Y) < Utils.Epsilon &&
            Math.Abs(this.Z - v2.Z) < Utils.Epsilon)
            return true;
        return false;
    }
    
    public Vector3 GetPerpendicularVector()
    {
        // The helper axis is never the dominant component, so the cross product is non-zero for
        // any non-zero vector. For example, (3,1,0) crosses (0,1,0) to give (0,0,3). The result is
        // not normalized.
        Vector3 nonCollinear = Math.Abs(X) > Math.Abs(Y) && Math.Abs(X) > Math.Abs(Z) ? new Vector3(0, 1, 0) : new Vector3(1, 0, 0);
        return Cross(this, nonCollinear);
    }

    public bool isParallelTo(Vector3 other)
    {
        // Parallel means the same direction after normalizing, or exactly opposite through
        // isNegativeTo.
        if (this.Normalized().Equals(other.Normalized()))
            return true;
        if (this.isNegativeTo(other))
            return true;
        return false;
    }
}
