namespace GEOM
    {
    /// <summary>
    /// A 3D point as XmlExt.AddPt writes it and XmlExt.InnerPt reads it.
    /// </summary>
    public class Point3d
        {
        public double X;
        public double Y;
        public double Z;

        public Point3d(double x, double y, double z)
            {
            X = x;
            Y = y;
            Z = z;
            }
        }
    }
