/*
 * Axis-aligned boxes in two and three dimensions, kept as public min and max fields per axis. A
 * new box, or one after Reset, is empty: every minimum is Double.MaxValue and every maximum is
 * Double.MinValue, so the first box that Union compares replaces every field. Bounds3D adds a Z
 * range to Bounds2D and overrides Translate and ToString to include it. The size, center and
 * orientation helpers all work from max minus min, so they give useful results only once real
 * coordinates have been stored.
 */
namespace Geometry
{
    public class Bounds2D
    {
        public double Xmin;
        public double Ymin;
        public double Xmax;
        public double Ymax;

        /// <summary>
        /// Empty sentinel. For such a box, GetWidth computes Double.MinValue - Double.MaxValue,
        /// which overflows to negative infinity.
        /// </summary>
        public Bounds2D()
        {
            Xmax = Double.MinValue;
            Xmin = Double.MaxValue;
            Ymax = Double.MinValue;
            Ymin = Double.MaxValue;
        }

        /// <summary>
        /// Copies only the X and Y ranges and drops the Z range.
        /// </summary>
        public Bounds2D(Bounds3D bounds3)
        {
            this.Xmin = bounds3.Xmin;
            this.Ymin = bounds3.Ymin;
            this.Xmax = bounds3.Xmax;
            this.Ymax = bounds3.Ymax;
        }

        public Bounds2D Clone()
        {
            return new Bounds2D()
            {
                Xmax = Xmax,
                Ymax = Ymax,
                Xmin = Xmin,
                Ymin = Ymin,
            };
        }

        /// <summary>
        /// Compares all four fields with exact ==, without tolerance. Z is not checked, so a
        /// Bounds3D equals any box with the same X and Y ranges.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Bounds2D)) return false;
            Bounds2D bounds = obj as Bounds2D;
            if (bounds == null)
                return false;
            if (bounds.Xmin == Xmin && bounds.Xmax == Xmax && bounds.Ymin == Ymin && bounds.Ymax == Ymax)
                return true;
            return false;

        }

        /// <summary>
        /// Reports (Xmin, Ymin) as the top-left corner, "Width" as the X extent and "Length" as the
        /// Y extent, each rounded to 3 decimals.
        /// </summary>
        public override string ToString()
        {
            return "Bounds: TopLeft: (" + Math.Round(Xmin, 3) + "; " + Math.Round(Ymin, 3) + "), "
            + "Width: " + Math.Round(Xmax - Xmin, 3) + ", Length: " + Math.Round(Ymax - Ymin, 3);
        }

        /// <summary>
        /// Applies only the X and Y parts of the vector; the Bounds3D override adds Z.
        /// </summary>
        public virtual void Translate(Vector3 vTranslate)
        {
            Xmin += vTranslate.X;
            Xmax += vTranslate.X;
            Ymin += vTranslate.Y;
            Ymax += vTranslate.Y;
        }

        /// <summary>
        /// Grows an empty box to cover every input. An empty list returns the sentinel box.
        /// Example: {X 0..2, Y 0..1} and {X 1..5, Y -1..0} give X 0..5 and Y -1..1.
        /// </summary>
        public static Bounds2D Union(List<Bounds2D> boundSet)
        {
            Bounds2D bbox = new Bounds2D();
            foreach (Bounds2D bounds in boundSet)
            {
                if (bounds.Xmin < bbox.Xmin) bbox.Xmin = bounds.Xmin;
                if (bounds.Xmax > bbox.Xmax) bbox.Xmax = bounds.Xmax;
                if (bounds.Ymin < bbox.Ymin) bbox.Ymin = bounds.Ymin;
                if (bounds.Ymax > bbox.Ymax) bbox.Ymax = bounds.Ymax;
            }
            return bbox;
        }

        /// <summary>
        /// A square counts as Horizontal, because a tie takes the width branch.
        /// </summary>
        public Orientation GetOrientation()
        {
            double width = Xmax - Xmin;
            double height = Ymax - Ymin;
            if (width >= height)
                return Orientation.Horizontal;
            else
                return Orientation.Vertical;
        }

        public double GetHeight()
        {
            return (Ymax - Ymin);
        }

        public double GetWidth()
        {
            return (Xmax - Xmin);
        }

        public void Reset()
        {
            Xmax = Double.MinValue;
            Xmin = Double.MaxValue;
            Ymax = Double.MinValue;
            Ymin = Double.MaxValue;
        }

        /// <summary>
        /// Z is always 0 in the returned point.
        /// </summary>
        public Point3 GetTopLeft()
        {
            return new Point3(Xmin, Ymin, 0);
        }
    }

    public class Bounds3D : Bounds2D
    {
        public double Zmin;
        public double Zmax;

        public Bounds3D()
        {
            Zmax = Double.MinValue;
            Zmin = Double.MaxValue;
        }

        /// <summary>
        /// Keeps the X and Y ranges and resets Z to the empty sentinel.
        /// </summary>
        public Bounds3D(Bounds2D bounds2)
        {
            Xmin = bounds2.Xmin;
            Xmax = bounds2.Xmax;
            Ymin = bounds2.Ymin;
            Ymax = bounds2.Ymax;
            Zmax = Double.MinValue;
            Zmin = Double.MaxValue;
        }

        /// <summary>
        /// Takes each axis range as the LINQ min and max over the contour points, and these
        /// overwrite the Z values set first. An empty contour makes Min throw.
        /// </summary>
        public Bounds3D(List<Point3> body1contour, double extlength)
        {
            Reset();
            Zmax = extlength;
            Zmin = 0;
            Xmin = body1contour.Min(p => p.X);
            Xmax = body1contour.Max(p => p.X);
            Ymin = body1contour.Min(p => p.Y);
            Ymax = body1contour.Max(p => p.Y);
            Zmin = body1contour.Min(p => p.Z);
            Zmax = body1contour.Max(p => p.Z);
        }

        public double GetSizeX()
        {
            return Xmax - Xmin;
        }

        public double GetSizeY()
        {
            return Ymax - Ymin;
        }

        public double GetSizeZ()
        {
            return Zmax - Zmin;
        }

        /// <summary>
        /// For an empty box, Xmax - Xmin is negative infinity. That makes cX equal MinValue plus
        /// infinity, which is positive infinity, so the check below returns the origin. NaN
        /// coordinates are not caught.
        /// </summary>
        public Point3 GetCenter()
        {
            double cX = Xmax - (Xmax - Xmin) / 2;
            double cY = Ymax - (Ymax - Ymin) / 2;
            double cZ = Zmax - (Zmax - Zmin) / 2;
            if (cX == double.NegativeInfinity || cX == double.PositiveInfinity
                || cY == double.NegativeInfinity || cY == double.PositiveInfinity
                || cZ == double.NegativeInfinity || cZ == double.PositiveInfinity)
                return new Point3(0, 0, 0);

            return new Point3(cX, cY, cZ);
        }

        public Vector3 GetDiagonal()
        {
            return new Vector3(Xmax - Xmin, Ymax - Ymin, Zmax - Zmin);
        }

        /// <summary>
        /// Same sweep as Bounds2D.Union, with the Z range added; an empty list returns an empty
        /// Bounds3D.
        /// </summary>
        public static Bounds3D Union(List<Bounds3D> boundSet)
        {
            Bounds3D bbox = new Bounds3D();
            foreach (Bounds3D bounds in boundSet)
            {
                if (bounds.Xmin < bbox.Xmin) bbox.Xmin = bounds.Xmin;
                if (bounds.Xmax > bbox.Xmax) bbox.Xmax = bounds.Xmax;
                if (bounds.Ymin < bbox.Ymin) bbox.Ymin = bounds.Ymin;
                if (bounds.Ymax > bbox.Ymax) bbox.Ymax = bounds.Ymax;
                if (bounds.Zmin < bbox.Zmin) bbox.Zmin = bounds.Zmin;
                if (bounds.Zmax > bbox.Zmax) bbox.Zmax = bounds.Zmax;
            }
            return bbox;
        }

        public override void Translate(Vector3 vTranslate)
        {
            base.Translate(vTranslate);
            Zmin += vTranslate.Z;
            Zmax += vTranslate.Z;
        }

        /// <summary>
        /// Unlike the 2D version, values are printed unrounded, each on its own line.
        /// </summary>
        public override string ToString()
        {
            return "\nPosition: (" + Xmin + "; " + Ymin + "; " + Zmin + ")" +
            "\nWidth: " + (Xmax - Xmin) + "\nLength: " + (Ymax - Ymin) + "\nHeight: " + (Zmax - Zmin);
        }
    }
}
