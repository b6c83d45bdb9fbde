// Replacement for netDxf.Vector3 (no registry serves netDxf): a 3D vector with the members
// that 001_Geometry calls.
namespace netDxf
{
    public struct Vector3
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
