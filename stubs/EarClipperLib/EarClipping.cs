// Replacement for EarClipperLib.EarClipping (no registry serves EarClipperLib): ear clipping of
// one planar polygon, in any plane and either orientation, in exact ERational arithmetic.
// Result holds three of the input points for each triangle.
using System;
using System.Collections.Generic;
using PeterO.Numbers;

namespace EarClipperLib
{
    public class EarClipping
    {
        private List<Vector3m> points = new List<Vector3m>();
        private ERational[] normal;

        public List<Vector3m> Result { get; private set; } = new List<Vector3m>();

        /// <summary>
        /// Holes are not supported. Without a normal, the polygon's own (Newell) normal is taken,
        /// which makes its points run counterclockwise about it.
        /// </summary>
        public void SetPoints(List<Vector3m> points, List<List<Vector3m>> holes = null, Vector3m normal = null)
        {
            if (holes != null && holes.Count > 0)
                throw new NotSupportedException("Polygons with holes are not supported.");
            this.points = new List<Vector3m>(points);
            this.normal = normal == null ? NewellNormal(this.points) : new[] { normal.X, normal.Y, normal.Z };
        }

        public void Triangulate()
        {
            Result = new List<Vector3m>();
            List<Vector3m> poly = new List<Vector3m>(points);
            if (poly.Count < 3)
                throw new InvalidOperationException("A polygon needs at least three points.");
            while (poly.Count > 3)
            {
                int ear = FindEar(poly);
                if (ear < 0)
                    throw new InvalidOperationException("The polygon has no ear: it is not simple or not planar.");
                int n = poly.Count;
                Result.Add(poly[(ear + n - 1) % n]);
                Result.Add(poly[ear]);
                Result.Add(poly[(ear + 1) % n]);
                poly.RemoveAt(ear);
            }
            Result.AddRange(poly);
        }

        private int FindEar(List<Vector3m> poly)
        {
            int n = poly.Count;
            for (int i = 0; i < n; i++)
            {
                Vector3m a = poly[(i + n - 1) % n], b = poly[i], c = poly[(i + 1) % n];
                if (Side(a, b, c).Sign <= 0)
                    continue; // reflex or collinear corner
                bool empty = true;
                foreach (Vector3m p in poly)
                {
                    if (ReferenceEquals(p, a) || ReferenceEquals(p, b) || ReferenceEquals(p, c))
                        continue;
                    if (Side(a, b, p).Sign >= 0 && Side(b, c, p).Sign >= 0 && Side(c, a, p).Sign >= 0)
                    {
                        empty = false;
                        break;
                    }
                }
                if (empty)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// ((b - a) x (p - a)) . normal: positive when p lies left of a→b, seen against the normal.
        /// </summary>
        private ERational Side(Vector3m a, Vector3m b, Vector3m p)
        {
            ERational[] u = { b.X - a.X, b.Y - a.Y, b.Z - a.Z };
            ERational[] v = { p.X - a.X, p.Y - a.Y, p.Z - a.Z };
            return (u[1] * v[2] - u[2] * v[1]) * normal[0]
                 + (u[2] * v[0] - u[0] * v[2]) * normal[1]
                 + (u[0] * v[1] - u[1] * v[0]) * normal[2];
        }

        private static ERational[] NewellNormal(List<Vector3m> poly)
        {
            ERational[] n = { ERational.Zero, ERational.Zero, ERational.Zero };
            for (int i = 0; i < poly.Count; i++)
            {
                Vector3m p = poly[i], q = poly[(i + 1) % poly.Count];
                n[0] += (p.Y - q.Y) * (p.Z + q.Z);
                n[1] += (p.Z - q.Z) * (p.X + q.X);
                n[2] += (p.X - q.X) * (p.Y + q.Y);
            }
            return n;
        }
    }
}
