/*
 * Extension methods convert between PointF, Vector2, the Vector type and SvgLine endpoints, and do
 * small planar arithmetic on them: distances, midpoints, offsets, rotation and interpolation. Each
 * method returns a new value and leaves its input unchanged, and the two methods that return an
 * SvgLine edit a DeepCopy so the source element keeps its coordinates. Intersection is handed to
 * LineSegment.LineSegementsIntersect on the two lines' endpoints.
 */
namespace GEOM {
	using System;
	using System.Drawing;
	using System.Numerics;
	using Svg;

	public class Vektor : object {

	}

	public static class PointFext {

		public static Vector toV(this PointF pf) {
			return new Vector(pf.X, pf.Y);
		}

		/// <summary>
		/// Euclidean distance, computed in float from the coordinate differences; e.g. (0,0) to
		/// (3,4) gives 5.
		/// </summary>
		public static double distanceTo(this Vector2 pf, Vector2 other) {
			float dx = pf.X - other.X;
			float dy = pf.Y - other.Y;
			return (float)(Math.Sqrt(dx * dx + dy * dy));
		}

		public static float distanceTo(this PointF pf, PointF other) {
			float dx = pf.X - other.X;
			float dy = pf.Y - other.Y;
			return (float)(Math.Sqrt(dx * dx + dy * dy));
		}

		/// <summary>
		/// Ties go to other2, because only a strictly smaller distance selects other1; e.g. base
		/// (0,0), other1 (1,0), other2 (0,1) returns (0,1).
		/// </summary>
		public static PointF NearestPt(this PointF pbase, PointF other1, PointF other2) {
			if (pbase.distanceTo(other1) < pbase.distanceTo(other2))
				return new PointF(other1.X, other1.Y);
			else
				return new PointF(other2.X, other2.Y);
		}

		public static PointF toPF(this Vector pf) {
			return new PointF(pf.X, pf.Y);
		}

		public static PointF toPF(this Vector2 pf) {
			return new PointF(pf.X, pf.Y);
		}

		public static Vector2 toVector2(this PointF pt) {
			return new Vector2(pt.X, pt.Y);
		}

		public static Vector toV(this Vector2 pf) {
			return new Vector(pf.X, pf.Y);
		}

		/// <summary>
		/// Applies the 2x2 rotation matrix about the origin, counterclockwise in a y-up frame; e.g.
		/// (1,0) rotated by π/2 gives about (0,1), with float rounding leaving a tiny nonzero X.
		/// </summary>
		public static Vector2 rotatedCopy(this Vector2 v, double alpha_rad) {
			float rx = (float)(Math.Cos(alpha_rad) * v.X - Math.Sin(alpha_rad) * v.Y);
			float ry = (float)(Math.Sin(alpha_rad) * v.X + Math.Cos(alpha_rad) * v.Y);
			return new Vector2(rx, ry);
		}

		public static PointF add(this PointF pf, Vector v) {
			return new PointF(pf.X + v.X, pf.Y + v.Y);
		}

		public static PointF add(this PointF pf, PointF v) {
			return new PointF(pf.X + v.X, pf.Y + v.Y);
		}

		public static PointF addY(this PointF pf, float deltaY) {
			return new PointF(pf.X, pf.Y + deltaY);
		}

		public static PointF addX(this PointF pf, float deltaX) {
			return new PointF(pf.X + deltaX, pf.Y);
		}

		public static PointF addXY(this PointF pf, float deltaX, float deltaY) {
			return new PointF(pf.X + deltaX, pf.Y + deltaY);
		}

		/// <summary>
		/// Component-wise midpoint; e.g. (0,0) and (2,4) give (1,2).
		/// </summary>
		public static PointF avgPt(this PointF pf, PointF other) {
			float px = (pf.X + other.X) / 2;
			float py = (pf.Y + other.Y) / 2;
			return new PointF(px, py);
		}

		/// <summary>
		/// Adds to pf the difference other minus pf multiplied by fact, so the result lies on the
		/// line from pf through other.
		/// </summary>
		public static PointF towards(this PointF pf, PointF other, float fact) {
			Vector dv = (other.minus(pf)) * fact;
			return new PointF(pf.X + dv.X, pf.Y + dv.Y);
		}

		public static Vector minus(this PointF pf, PointF s) {
			return new Vector(pf.X - s.X, pf.Y - s.Y);
		}

		/// <summary>
		/// The line's coordinates are narrowed to float here, as in the other SvgLine helpers
		/// below.
		/// </summary>
		public static PointF StartPt(this SvgLine lin) {
			float x = (float)lin.StartX;
			float y = (float)lin.StartY;
			return new PointF(x, y);
		}

		public static PointF EndPt(this SvgLine lin) {
			float x = (float)lin.EndX;
			float y = (float)lin.EndY;
			return new PointF(x, y);
		}

		public static Vector StartVec(this SvgLine lin) {
			return new Vector((float)lin.StartX, (float)lin.StartY);
		}

		public static Vector EndVec(this SvgLine lin) {
			return new Vector((float)lin.EndX, (float)lin.EndY);
		}

		/// <summary>
		/// Builds Vectors from both lines' endpoints and returns the point that
		/// LineSegementsIntersect writes into cpt.
		/// </summary>
		public static Vector inters(this SvgLine lin1, SvgLine other) {
			Vector cpt;

			bool prr = LineSegment.LineSegementsIntersect(new Vector((float)lin1.StartX, (float)lin1.StartY),
								new Vector((float)lin1.EndX, (float)lin1.EndY),
								new Vector((float)other.StartX, (float)other.StartY),
								new Vector((float)other.EndX, (float)other.EndY),
								out cpt, false);
			return cpt;
		}

		/// <summary>
		/// Both endpoints go through Vector.rotateBy with the given angle, defaulting to Math.PI /
		/// 2. They are written into a deep copy, so the source line and its other attributes stay
		/// as they were.
		/// </summary>
		public static SvgLine rotateBy(this SvgLine lin, double angle = Math.PI / 2) {
			Vector vStart = lin.StartVec().rotateBy(angle);
			Vector vEnd = lin.EndVec().rotateBy(angle);
			SvgLine retL = lin.DeepCopy() as SvgLine;
			retL.StartX = vStart.X;
			retL.StartY = vStart.Y;
			retL.EndX = vEnd.X;
			retL.EndY = vEnd.Y;
			return retL;
		}

		/// <summary>
		/// Translates both endpoints by w on a deep copy; e.g. a line (0,0)-(1,1) offset by (2,3)
		/// becomes (2,3)-(3,4).
		/// </summary>
		public static SvgLine offset(this SvgLine lin, Vector w) {
			SvgLine retL = lin.DeepCopy() as SvgLine;
			retL.StartX = (float)retL.StartX + w.X;
			retL.StartY = (float)retL.StartY + w.Y;
			retL.EndX = (float)retL.EndX + w.X;
			retL.EndY = (float)retL.EndY + w.Y;
			return retL;
		}
	}
}
