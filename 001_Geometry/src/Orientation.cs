/*
 * Enumerates the two axis orientations, horizontal and vertical.
 */
namespace Geometry
{
    public enum Orientation
    {
        Horizontal,
        Vertical
    };
}
