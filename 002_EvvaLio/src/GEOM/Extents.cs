using System.Drawing;

namespace GEOM
    {
    /// <summary>
    /// The axis-parallel box around the points added. It starts inverted, so the first point sets
    /// both ends.
    /// </summary>
    public class Extents
        {
        public float MinX = float.MaxValue;
        public float MinY = float.MaxValue;
        public float MaxX = float.MinValue;
        public float MaxY = float.MinValue;

        public void AddPt(PointF pt)
            {
            if (pt.X < MinX) MinX = pt.X;
            if (pt.X > MaxX) MaxX = pt.X;
            if (pt.Y < MinY) MinY = pt.Y;
            if (pt.Y > MaxY) MaxY = pt.Y;
            }
        }
    }
