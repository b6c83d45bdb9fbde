// Replacement for EarClipperLib.Vector3m (no registry serves EarClipperLib): a point of exact
// rational coordinates, with the members that 001_Geometry calls.
using PeterO.Numbers;

namespace EarClipperLib
{
    public class Vector3m
    {
        public ERational X { get; set; }
        public ERational Y { get; set; }
        public ERational Z { get; set; }

        public Vector3m(ERational x, ERational y, ERational z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
