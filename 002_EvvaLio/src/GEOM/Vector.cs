using System;
using System.Drawing;

namespace GEOM
    {
    /// <summary>
    /// A mutable 2D vector or point of float coordinates. Vector times vector is the dot product.
    /// </summary>
    public class Vector
        {
        public float X;
        public float Y;

        public Vector()
            {
            }
        public Vector(float x, float y)
            {
            X = x;
            Y = y;
            }

        public static Vector XAxis { get { return new Vector(1, 0); } }
        public static Vector YAxis { get { return new Vector(0, 1); } }

        public static Vector operator +(Vector v, Vector w)
            {
            return new Vector(v.X + w.X, v.Y + w.Y);
            }
        public static Vector operator -(Vector v, Vector w)
            {
            return new Vector(v.X - w.X, v.Y - w.Y);
            }
        public static Vector operator *(Vector v, float f)
            {
            return new Vector(v.X * f, v.Y * f);
            }
        public static Vector operator *(float f, Vector v)
            {
            return v * f;
            }
        public static Vector operator *(Vector v, double f)
            {
            return v * (float)f;
            }
        public static Vector operator *(double f, Vector v)
            {
            return v * (float)f;
            }
        public static float operator *(Vector v, Vector w)
            {
            return v.X * w.X + v.Y * w.Y;
            }
        public static implicit operator PointF(Vector v)
            {
            return new PointF(v.X, v.Y);
            }

        /// <summary>
        /// 2D cross product, positive when other turns counterclockwise from this.
        /// </summary>
        public float Cross(Vector other)
            {
            return X * other.Y - Y * other.X;
            }
        float length()
            {
            return (float)Math.Sqrt(X * X + Y * Y);
            }
        /// <summary>
        /// Unit vector of the same direction; a zero vector gives NaN components.
        /// </summary>
        public Vector normal()
            {
            float len = length();
            return new Vector(X / len, Y / len);
            }
        /// <summary>
        /// The vector turned by +90 degrees: (x, y) gives (-y, x).
        /// </summary>
        public Vector perpVector()
            {
            return new Vector(-Y, X);
            }
        /// <summary>
        /// Counterclockwise rotation about the origin by rad radians.
        /// </summary>
        public Vector rotateBy(double rad)
            {
            double c = Math.Cos(rad), s = Math.Sin(rad);
            return new Vector((float)(c * X - s * Y), (float)(s * X + c * Y));
            }
        /// <summary>
        /// Direction angle in radians, from -PI to PI.
        /// </summary>
        public float angle()
            {
            return (float)Math.Atan2(Y, X);
            }
        public Vector avgPt(Vector other)
            {
            return new Vector((X + other.X) / 2, (Y + other.Y) / 2);
            }
        public float distanceTo(Vector other)
            {
            return (other - this).length();
            }
        /// <summary>
        /// Intersection of the lines through a1-a2 and b1-b2; false when they are parallel.
        /// </summary>
        public static bool inters(Vector a1, Vector a2, Vector b1, Vector b2, out Vector p)
            {
            return LineSegment.LineSegementsIntersect(a1, a2, b1, b2, out p);
            }
        }
    }
