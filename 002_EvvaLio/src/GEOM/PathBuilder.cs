/*
 * Builds and edits Svg paths through one static cursor, BD_lastpt, which holds the end point of
 * the last segment added. Start opens a path with a moveto and sets the cursor; AddVertex, AddArc
 * and AddHalfCirc each append a segment running from the cursor and then move the cursor to the
 * segment's end; Close appends a close segment without touching the cursor. OffsetedPts shifts a
 * polyline sideways and joins the shifted segments at corners, and OffsetedAxis uses it twice to
 * turn an axis path into a closed outline. Further helpers read segment end points, translate
 * whole SVG elements, and read values from transforms and GDI+ matrices.
 */
using EvvaLio;
using Svg;
using Svg.Pathing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Svg.Transforms;
using SvgTransform = Svg.Transforms.SvgTransform;
using System.Numerics;
using System.Drawing.Drawing2D;

namespace GEOM
    {
    /// <summary>
    /// a path represents a polyline made up of linesegments. 
    /// each of the line segments is a 
    /// a horizontal or vertical or angled line. 
    /// </summary>
    public static class PathBuilder
        {




        /// <summary>
        /// Returns one shifted point per input point when there are two or more points. Each
        /// segment is moved by its unit perpendicular times offsetdist, so the sign of offsetdist
        /// picks the side. Fewer than two points give an empty list, because the two-point branch
        /// does not run and the loop has no iterations.
        /// </summary>
        public static List<Vector> OffsetedPts(this List<Vector> pth, float offsetdist)
            {

            List<Vector> ret = new List<Vector>();
            // With one segment there is no corner to join, so both ends simply take the same
            // perpendicular shift.
            if (pth.Count == 2)
                {
                Vector vect = (pth[1] - pth[0]).normal().perpVector() * offsetdist;
                ret.Add(pth[0] + vect);
                ret.Add(pth[1] + vect);
                return ret;
                }
            else
                {
                // Each iteration handles the corner at pth[i + 1]. For three points there is one
                // iteration, which adds the first point, the corner point and the last point.
                for (int i = 0; i < pth.Count - 2; i++)
                    {

                    Vector before = pth[i];

                    Vector corner = pth[i + 1];

                    Vector after = pth[i + 2];
                    Vector v1 = (corner - before).normal().perpVector() * offsetdist;
                    Vector v2 = (after - corner).normal().perpVector() * offsetdist;
                    // The first and last points are added only once, on the first and last
                    // iterations, so the output stays the same length as the input.
                    if (i == 0) ret.Add(before + v1);  // add the first pt
                    Vector ps;
                    // The lines through the shifted segments are intersected, also where they meet
                    // beyond the segments' ends on the outer side of the corner. Only parallel
                    // segments fall back to the middle point shifted by the incoming normal.
                    bool meets = Vector.inters(before + v1, corner + v1, corner + v2, after + v2, out ps);
                    if (meets) ret.Add(ps);
                    else ret.Add(corner + v1);
                    if (i == pth.Count - 3) ret.Add(after + v2);   // add the last pt
                    }
                return ret;
                }
            }


        /// <summary>
        /// PointF overload that converts to Vector, offsets through the Vector overload, and
        /// converts the result back, keeping the point order.
        /// </summary>
        public static List<PointF> OffsetedPts(this List<PointF> pth, float offsetdist)
            {

            List<Vector> npth = new List<Vector>(); ;
            for (int i = 0; i < pth.Count; i++) npth.Add(pth[i].toV());
            List<Vector> opth = OffsetedPts(npth, offsetdist);
            List<PointF> pthout = new List<PointF>();
            for (int i = 0; i < opth.Count; i++) pthout.Add(opth[i].toPF());

            return pthout;
            }

        /// <summary>
        /// Takes one point per PathData segment through NthPt. A segment type without a known end
        /// point (curve or close) is left out.
        /// </summary>
        public static List<Vector> OffsetedPts(this Svg.SvgPath pth, float offsetdist)
            {
            List<Vector> npth = new List<Vector>();
            for (int i = 0; i < pth.numVerts(); i++)
                {
                Vector pt = pth.NthPt(i);
                if (pt != null) npth.Add(pt);
                }
            // A moveto contributes its own point, so the offset polyline starts at the path's
            // first vertex.
            return OffsetedPts(npth, offsetdist);
            }







        public static Svg.SvgPath AppendEnd(this Svg.SvgPath pth, Svg.SvgPath other)     ///  other replaces ending pt
            {
            for (int i = 0; i < other.PathData.Count; i++)
                {
                SvgPathSegment seg = other.PathData[i];
                // A moveto in other is turned into a line segment whose start and end are both the
                // moveto's Start, so other does not open a new subpath inside pth. BD_lastpt is
                // left unchanged, so a following AddVertex still starts from the cursor set before
                // this call.
                SvgMoveToSegment segc = seg as SvgMoveToSegment;
                if (segc != null)
                    {
                    var pt = segc.Start;
                    seg = new SvgLineSegment(pt, pt);
                    }
                pth.PathData.Add(seg);
                }
            return pth;
            }

        public static Svg.SvgPath AppendStart(this Svg.SvgPath pth, Svg.SvgPath other)
            {
            for (int i = 0; i < other.PathData.Count; i++)
                {
                SvgPathSegment seg = other.PathData[i];

                // Inserting at index i keeps other's segments in their own order ahead of pth's
                // segments.
                pth.PathData.Insert(i, seg);
                }
            // After the insert, index other.PathData.Count holds pth's former first segment, so
            // these two removals drop pth's original moveto and the segment after it. With other
            // of 3 segments and pth of 4, 7 segments become 5: other's 3 and pth's last 2. pth
            // needs at least two segments for the second removal to have something to remove.
            pth.PathData.RemoveAt(other.PathData.Count);
            pth.PathData.RemoveAt(other.PathData.Count);
            return pth;
            }

        /// <summary>
        /// Only a moveto or a line segment can be changed, and only its End. The next segment's
        /// Start keeps the old point. Any other segment type, or an index at or past the end,
        /// returns false and changes nothing.
        /// </summary>
        public static bool ChangePt(this Svg.SvgPath path, int index, Vector newpt)
            {
            if (path.PathData.Count <= index) return false;


            var seg = path.PathData[index];

            var segM = seg as SvgMoveToSegment;
            var segL = seg as SvgLineSegment;
            var segC = seg as SvgCubicCurveSegment;
            var segA = seg as SvgArcSegment;
            var segQ = seg as SvgQuadraticCurveSegment;
            var segZ = seg as SvgClosePathSegment;
            if (segM != null)    // it's a moveto
                {
                segM.End = newpt.toPF();
                return true;
                }
            else if (segL != null)
                {
                segL.End = newpt.toPF();    // set lineto end 
                return true;
                }
            else
                return false;

            }

        /// <summary>
        /// Determinant of the 2x2 linear part. Elements holds m11, m12, m21, m22, dx, dy in that
        /// order, so this is m11*m22 - m12*m21.
        /// </summary>
        public static float Deter(this System.Drawing.Drawing2D.Matrix mati)
            {
            return mati.Elements[0] * mati.Elements[3] - mati.Elements[1] * mati.Elements[2];
            }
        /// <summary>
        /// Returns an angle in radians only for a matrix of the rotation form, with equal diagonal
        /// entries and off-diagonal entries of opposite sign. Any other matrix gives 0.
        /// </summary>
        public static float RotationAngle(this System.Drawing.Drawing2D.Matrix mati)
            {
            float det = mati.Deter();
            if (mati.Elements[0] != mati.Elements[3]) return 0;  // sx!=sy
            if (Math.Abs(mati.Elements[1] + mati.Elements[2]) / det > 1E-14) return 0;   // b!=c
            // A GDI+ rotation by θ stores -sin θ in m21, so negating the arcsine gives θ back. For
            // 30 degrees m21 is -0.5, Asin gives -π/6, and the result is about 0.5236. Asin stays
            // within ±π/2, so a rotation of 120 degrees reads as 60 degrees.
            return (float)Math.Asin(mati.Elements[2]) * -1;
            }



        public static void Print(this PointF pt, string title)
            {
            MessageBox.Show(string.Format("{0} \nx:{1}  \ty:{2}", title, pt.X, pt.Y));
            }



        public static void Print(this System.Drawing.Drawing2D.Matrix matin, string title)
            {
            float[] elems = new float[6];
            // Entries smaller than 1E-7 in magnitude are shown as 0 to keep the display readable.
            // The determinant and rotation shown are still computed from the unrounded matrix.
            for (int i = 0; i < 6; i++) elems[i] = Math.Abs(matin.Elements[i]) > 0.0000001 ? matin.Elements[i] : 0;
            MessageBox.Show(string.Format("{8} \na:{0}  \tc:{2} \t(dx):{4} \nb:{1} \td:{3} \t(dy):{5} \nDeti {6} \nRotation:{7}",
                    elems[0], elems[1], elems[2], elems[3], elems[4], elems[5], Deter(matin), RotationAngle(matin), title
                    ));
            }
        public static PointF GetTransformed(this PointF pt, SvgTransform xf)
            {
            // TransformPoints works on an array, so the single point is wrapped in a one-element
            // array and read back out.
            PointF[] apt = new PointF[1];
            apt[0] = pt;
            (xf as Svg.Transforms.SvgTransform).Matrix.TransformPoints(apt);
            return apt[0];
            }

        public static Vector GetTransformed(this Vector pt, SvgTransform xf)
            {
            PointF[] apt = new PointF[1];
            apt[0] = pt.toPF();
            (xf as Svg.Transforms.SvgTransform).Matrix.TransformPoints(apt);
            return apt[0].toV();
            }
        /// <summary>
        /// Returns the Angle of the first SvgRotate in the element's transforms, or 0 when there
        /// are no transforms or no rotation among them. Any later rotations are ignored.
        /// </summary>
        public static float Rotation(this SvgElement ele)
            {
            if (ele.Transforms == null)
                return 0;
            foreach (var t in ele.Transforms)
                {
                var rot = t as SvgRotate;
                if (rot != null)
                    return rot.Angle;
                }
            return 0;
            }

        /// <summary>
        /// Returns the X factor of the first SvgScale found, or 1 when there is none. The Y factor
        /// is not read.
        /// </summary>
        public static float ScaleFact(this SvgElement ele)

            {

            foreach (var t in ele.Transforms)
                {
                var scl = t as SvgScale;
                if (scl != null)
                    return scl.X;
                }
            return 1;
            }


        /// <summary>
        /// Translates an element by dx, dy, changing its coordinates directly rather than adding a
        /// translate transform. Groups and documents recurse into their children. Element types
        /// without a branch here are left unchanged, and the method still returns true.
        /// </summary>
        public static bool Move(this SvgElement ele, float dx, float dy)
            {
            var path = ele as Svg.SvgPath;

            var cir = ele as SvgCircle;
            var grp = ele as SvgGroup;
            var poly = ele as SvgPolyline;
            var polyg = ele as SvgPolygon;
            var text = ele as SvgText;
            var doc = ele as SvgDocument;
            var line = ele as SvgLine;

            if (grp != null)
                {
                foreach (var subele in grp.Children)
                    {
                    subele.Move(dx, dy);
                    }
                return true;
                }
            if (doc != null)
                {
                foreach (var subele in doc.Children)
                    {
                    subele.Move(dx, dy);
                    }
                return true;
                }

            if (text != null)
                {
                // When the first transform is a rotation, it is rebuilt around the moved anchor
                // point with the same angle. All other transforms on the text are dropped by the
                // Clear.
                if (text.Transforms != null && text.Transforms.Count != 0)
                    {
                    var txf0 = text.Transforms[0];
                    if (txf0 is SvgRotate)
                        {
                        var ang = text.Rotation();
                        var txfn = new SvgRotate(ang, text.X[0] + dx, text.Y[0] + dy);
                        text.Transforms.Clear();
                        text.Transforms.Add(txfn);
                        }
                    }
                // X and Y are rebuilt with only their first value shifted, so per-glyph positions
                // after the first are discarded.
                text.X = new SvgUnitCollection() { text.X[0] + dx };
                text.Y = new SvgUnitCollection() { text.Y[0] + dy };
                return true;
                }


            if (polyg != null)
                {
                // Points is a flat x, y, x, y list. The flag starts true and true selects dx, so
                // the first, third and every other odd-position value get dx, and the rest get dy.
                bool isY = true;
                var svgP2 = new SvgPointCollection();
                foreach (var val in polyg.Points)
                    {
                    svgP2.Add(val + (isY ? dx : dy));
                    isY = !isY;     // Pattern alternates between x and y.
                    }
                polyg.Points = svgP2;
                return true;
                }

            if (poly != null)

                {
                bool isY = true;
                var svgP2 = new SvgPointCollection();
                foreach (var val in poly.Points)
                    {
                    svgP2.Add(val + (isY ? dx : dy));
                    isY = !isY;     // Pattern alternates between x and y.
                    }
                poly.Points = svgP2;
                return true;
                }


            if (path != null)
                {

                foreach (var seg in path.PathData)
                    {
                    var segM = seg as SvgMoveToSegment;
                    var segL = seg as SvgLineSegment;
                    var segC = seg as SvgCubicCurveSegment;
                    var segA = seg as SvgArcSegment;
                    var segQ = seg as SvgQuadraticCurveSegment;
                    var segZ = seg as SvgClosePathSegment;

                    if (segM != null)
                        {
                        segM.Start = segM.Start.addXY(dx, dy);
                        segM.End = segM.End.addXY(dx, dy);

                        }
                    else if (segL != null)
                        {
                        segL.Start = segL.Start.addXY(dx, dy);
                        segL.End = segL.End.addXY(dx, dy);
                        }
                    else if (segC != null)
                        {
                        // The control points move with the end points, so the curve keeps its shape.
                        segC.Start = segC.Start.addXY(dx, dy);
                        segC.FirstControlPoint = segC.FirstControlPoint.addXY(dx, dy);
                        segC.SecondControlPoint = segC.SecondControlPoint.addXY(dx, dy);
                        segC.End = segC.End.addXY(dx, dy);
                        }
                    else if (segA != null)
                        {
                        segA.Start = segA.Start.addXY(dx, dy);
                        segA.End = segA.End.addXY(dx, dy);
                        }
                    else if (segQ != null)
                        {
                        segQ.Start = segQ.Start.addXY(dx, dy);
                        segQ.ControlPoint = segQ.ControlPoint.addXY(dx, dy);
                        segQ.End = segQ.End.addXY(dx, dy);
                        }
                    else if (segZ != null)
                        {
                        // A close segment has no coordinates of its own to shift, so it is only
                        // reported in a message box.
                        MessageBox.Show("zseg");
                        }
                    else
                        {

                        MessageBox.Show("unknown segment type");
                        }
                    }
                return true;
                }
            // A circle and a line are shifted in place. Both then fall through to the shared
            // return true.
            if (cir != null)
                { cir.CenterX += dx; cir.CenterY += dy; }

            if (line != null)
                {
                line.StartX += dx;
                line.EndX += dx;
                line.StartY += dy;
                line.EndY += dy;
                }
            return true;
            }

        // start a path
        public static Vector BD_lastpt = new Vector();

        /// <summary>
        /// BD_lastpt is static, so every path built through these methods shares the one cursor. A
        /// path must be finished before another is started, or segments will begin at the other
        /// path's point. The cursor here is the caller's own Vector instance, not a copy.
        /// </summary>
        public static void Start(this Svg.SvgPath path, Vector sp)
            {
            if (path.PathData == null)
                path.PathData = new SvgPathSegmentList();

            path.PathData.Clear();
            SvgMoveToSegment msg = new SvgMoveToSegment(sp.toPF());
            path.PathData.Add(msg);

            BD_lastpt = sp;

            }

        /// <summary>
        /// Vector2 overload. The cursor is replaced by a new Vector, so a Vector that an earlier
        /// Start or AddVertex took over as the cursor keeps its coordinates.
        /// </summary>
        public static void Start(this Svg.SvgPath path, Vector2 sp)
            {

            if (path.PathData == null)
                path.PathData = new SvgPathSegmentList();
            path.PathData.Clear();
            SvgMoveToSegment msg = new SvgMoveToSegment(sp.toPF());
            path.PathData.Add(msg);

            BD_lastpt = new Vector(sp.X, sp.Y);

            }
        /// <summary>
        /// Rebuilds the path as a moveto to pts[0] followed by straight lines through the remaining
        /// points. pts must hold at least one point, and PathData must already exist because Clear
        /// is called on it before Start.
        /// </summary>
        public static void Reset(this Svg.SvgPath path, List<Vector> pts)
            {
            path.PathData.Clear();
            path.Start(pts[0]);
            for (int i = 1; i < pts.Count; i++) path.AddVertex(pts[i]);
            }


        /// <summary>
        /// With keepsegs 0 the path restarts at sp. Otherwise it is cut back to its first keepsegs
        /// segments, the cursor moves to the end of the last kept segment, and sp becomes a line to
        /// the next vertex. For example, a 5-segment path with keepsegs 2 and points sp and p2 ends
        /// up with 4 segments. Null optional points are skipped, and later non-null ones are still
        /// added in order.
        /// </summary>
        public static void Reset(this Svg.SvgPath path, int keepsegs,
            Vector sp, Vector p2 = null, Vector p3 = null, Vector p4 = null, Vector p5 = null, Vector p6 = null)
            {
            if (keepsegs == 0)

                {
                if (path.PathData == null)
                    path.PathData = new SvgPathSegmentList();
                path.PathData.Clear();
                SvgMoveToSegment msg = new SvgMoveToSegment(sp.toPF());
                path.PathData.Add(msg);

                BD_lastpt = sp;
                }
            else
                {
                while (path.PathData.Count > keepsegs) path.PathData.RemoveAt(path.PathData.Count - 1);
                // The cursor has to match the new last segment, or the next AddVertex would start
                // from wherever the removed segments ended.
                BD_lastpt = path.PathData[path.PathData.Count - 1].LastPt();
                if (sp != null) path.AddVertex(sp);
                }

            if (p2 != null) path.AddVertex(p2);
            if (p3 != null) path.AddVertex(p3);
            if (p4 != null) path.AddVertex(p4);
            if (p5 != null) path.AddVertex(p5);
            if (p6 != null) path.AddVertex(p6);

            }

        /// <summary>
        /// angleBetween comes from Acos in radians. The sign of the 2D cross product gives the turn
        /// direction. For p1 (1,0), p2 (0,1) and center (0,0), the cross is 1, so the flag is true
        /// and the angle is π/2. A point lying on the center gives a zero length and a NaN angle.
        /// </summary>
        public static void CalculateArcFlags(Vector2 p1, Vector2 p2, Vector2 center, out bool sweepFlagclockwise, out bool largeArcFlag, out double angleBetween)      // tells if clockwise. largearcflag wrong
            {

            Vector2 d1 = p1 - center;
            Vector2 d2 = p2 - center;

            // Cross to get direction
            float cross = d1.X * d2.Y - d1.Y * d2.X;
            // Dot product to get angle
            float dot = Vector2.Dot(d1, d2);
            float len1 = d1.Length();
            float len2 = d2.Length();
            angleBetween = Math.Acos(dot / (len1 * len2));
            largeArcFlag = angleBetween > Math.PI;
            sweepFlagclockwise = cross > 0;     // Positive cross means clockwise

            }




        /// <summary>
        /// The arc is drawn from the current cursor to arcB. arcA is used only for the radius and
        /// for the flag calculation, so it should equal the cursor for the geometry to agree.
        /// </summary>
        public static void AddArc(this SvgPath path, Vector2 arcA, Vector2 arcB, Vector2 arcCen)
            {

            var rad = Vector2.Distance(arcA, arcCen);

            CalculateArcFlags(arcA, arcB, arcCen, out bool posrotation, out bool largearc, out double ang);

            // Both radii are equal, so the value passed as the ellipse rotation has no visible
            // effect on the circle drawn.
            SvgArcSegment segment =
                        new SvgArcSegment(
                            BD_lastpt.toPF(),
                            rad, rad,
                           (float)ang,
                            largearc ? SvgArcSize.Large : SvgArcSize.Small,
                            posrotation ? SvgArcSweep.Positive : SvgArcSweep.Negative,
                           arcB.toPF());
            BD_lastpt = arcB.toV();
            path.PathData.Add(segment);

            }

        /// <summary>
        /// arc, arc starts at end of path
        /// </summary>
        public static void AddArc(this SvgPath path, Vector pt, double ang, double radi = 0.0, bool negsweep = false)
            {
            // With no radius given, the radius is half the chord, which makes a half circle. For a
            // cursor at (0,0) and pt at (10,0), the radius is 5.
            float rad; if (radi == 0.0) rad = BD_lastpt.distanceTo(pt) / 2;
            else rad = (float)radi;
            // The large-arc flag is set when the absolute value of ang is over π. ang is also
            // passed as the rotation, which does not change the shape because the radii are equal.
            SvgArcSize arc = Math.Abs(ang) > Math.PI ? SvgArcSize.Large : SvgArcSize.Small;  // more than half circle
            SvgArcSegment segment =
                        new SvgArcSegment(
                            BD_lastpt.toPF(),
                            rad, rad,
                           (float)ang,
                            arc,
                            negsweep ? SvgArcSweep.Negative : SvgArcSweep.Positive,
                           pt.toPF());
            BD_lastpt = pt;
            path.PathData.Add(segment);
            }

        /// <summary>
        /// arc, arc starts at end of path. arc has negative curvature if negsweep true
        /// </summary>
        public static void AddHalfCirc(this SvgPath path, Vector pt, double archeight, bool negsweep = false)
            {
            // The x radius is half the chord and the y radius is archeight, with the ellipse's x axis
            // turned along the chord (rotation in degrees). For a chord (0,0)-(10,0) and archeight
            // 3, the radii are 5 and 3.
            float Crad = BD_lastpt.distanceTo(pt) / 2;
            // With the x radius equal to half the chord and the ellipse turned along the chord,
            // both ends lie at the ends of one axis of the ellipse. The arc is therefore half an
            // ellipse that bulges archeight from the chord.
            SvgArcSize arc = SvgArcSize.Small;
            SvgArcSegment segment =
                        new SvgArcSegment(
                            BD_lastpt.toPF(),
                            (float)Crad, (float)archeight, angH.Deg((pt - BD_lastpt).angle()),
                            arc,
                            negsweep ? SvgArcSweep.Negative : SvgArcSweep.Positive,
                           pt.toPF());
            BD_lastpt = pt;
            path.PathData.Add(segment);
            }

        /// <summary>
        /// Counts every segment, including the moveto and any close segment, so it is not a count
        /// of distinct points.
        /// </summary>
        public static int numVerts(this Svg.SvgPath path)
            {
            return path.PathData.Count;
            }
        /// <summary>
        /// Replaces the axis path's contents with a closed outline of the given width and returns
        /// the same path object. Curve and close segments in the axis are skipped by the point
        /// extraction, and arcs contribute only their end points. For an axis (0,0)-(10,0) with
        /// width 4, the outline is a 10 by 4 rectangle.
        /// </summary>
        public static Svg.SvgPath OffsetedAxis(this Svg.SvgPath axis, float width)
            {

            // takes an axis path and returns a polygon
            // axis path can be **MULTISEGMENTED**  !!!

            float hw = width * 0.5f;


            List<Vector> apt = axis.OffsetedPts(hw);
            // Both offset lists are read from the axis before Reset overwrites its segments, since
            // the second list could not be derived afterwards.
            List<Vector> bpt = axis.OffsetedPts(-hw);

            axis.Reset(apt);


            // The far side is walked backwards, so the outline goes out along one side and returns
            // along the other without crossing itself.
            bpt.Reverse();
            axis.AddVertexList(bpt);

            axis.Close();
            return axis;




            }


        /// <summary>
        /// Appends a straight segment from the cursor to pt, then makes pt the new cursor, holding
        /// the same Vector instance that was passed in.
        /// </summary>
        public static void AddVertex(this Svg.SvgPath path, Vector pt)
            {
            SvgLineSegment segment =
                        new SvgLineSegment(BD_lastpt.toPF(), pt.toPF());
            BD_lastpt = pt;
            path.PathData.Add(segment);
            }
        public static void AddVertex(this Svg.SvgPath path, Vektor pt)
            {
            }
        public static void AddVertex(this Svg.SvgPath path, Vector2 pt)
            {
            // The Vector2 is copied into a new Vector for the cursor, so the cursor does not alias
            // the caller's value.
            SvgLineSegment segment =
                        new SvgLineSegment(BD_lastpt.toPF(), pt.toPF());
            BD_lastpt = new Vector(pt.X, pt.Y);
            path.PathData.Add(segment);
            }

        /// <summary>
        /// Points are appended in list order, each one starting from the previous point.
        /// </summary>
        public static void AddVertexList(this Svg.SvgPath path, List<Vector> pts)
            {
            for (int i = 0; i < pts.Count; i++) path.AddVertex(pts[i]);
            }

        /// <summary>
        /// Removes a trailing close segment so more vertices can be added, and moves the cursor to
        /// the path's last end point. The path must have at least one segment.
        /// </summary>
        public static void Open(this Svg.SvgPath path)
            {
            var lastseg = path.PathData[path.PathData.Count - 1];
            var segZ = lastseg as SvgClosePathSegment;
            if (segZ != null) path.PathData.RemoveAt(path.PathData.Count - 1);
            BD_lastpt = path.LastPt();
            }


        public static void Close(this Svg.SvgPath path)
            {
            // The cursor is not changed. After Close, LastPt returns null because a close segment
            // has no end point, so Open must be called before extending the path.
            SvgClosePathSegment segment =
                        new SvgClosePathSegment();
            path.PathData.Add(segment);
            }
        /// <summary>
        /// Null when the last segment is a curve or close segment, since the segment-level LastPt
        /// has no point for those types.
        /// </summary>
        public static Vector LastPt(this Svg.SvgPath path)
            {
            return path.PathData[path.PathData.Count - 1].LastPt();

            }
        public static Vector FirstPt(this Svg.SvgPath path)
            {
            return path.PathData[0].FirstPt();

            }
        /// <summary>
        /// Null both when nth is past the end and when that segment type has no end point, so
        /// callers such as OffsetedPts skip these segments.
        /// </summary>
        public static Vector NthPt(this Svg.SvgPath path, int nth)
            {
            if (path.PathData.Count > nth)
                return path.PathData[nth].LastPt();
            return null;
            }

        /// <summary>
        /// End point of a segment. For a moveto this is End, its only point. Cubic, quadratic and
        /// close segments return null.
        /// </summary>
        public static Vector LastPt(this Svg.Pathing.SvgPathSegment genseg)
            {
            var segM = genseg as SvgMoveToSegment;
            var segL = genseg as SvgLineSegment;
            var segC = genseg as SvgCubicCurveSegment;
            var segA = genseg as SvgArcSegment;
            var segQ = genseg as SvgQuadraticCurveSegment;
            var segZ = genseg as SvgClosePathSegment;

            if (segM != null) return segM.End.toV();    // it's a moveto
            else if (segL != null) return segL.End.toV();    // lineto end 
            else if (segA != null)
                {
                return segA.End.toV();
                }

            return null;
            }

        /// <summary>
        /// Start point of a segment, or null for cubic, quadratic and close segments.
        /// </summary>
        public static Vector FirstPt(this Svg.Pathing.SvgPathSegment genseg)
            {
            var segM = genseg as SvgMoveToSegment;
            var segL = genseg as SvgLineSegment;
            var segC = genseg as SvgCubicCurveSegment;
            var segA = genseg as SvgArcSegment;
            var segQ = genseg as SvgQuadraticCurveSegment;
            var segZ = genseg as SvgClosePathSegment;

            // A moveto has only one point, so its End also serves as its first point.
            if (segM != null) return segM.End.toV();    // it's a moveto
            else if (segL != null) return segL.Start.toV();    // lineto start 
            else if (segA != null)
                {
                return segA.Start.toV();
                }

            return null;
            }


        /// <returns>
        /// bool isarc is true if arc to next pt
        /// </returns>
        public static List<Vector> Points(this Svg.SvgPath path, ref List<bool> isarc)
            {

            // isarc is appended to and never cleared, so it has to start empty to stay aligned
            // with the returned points.
            List<Vector> pts = new List<Vector>();
            for (int i = 0; i < path.PathData.Count; i++)
                {
                var seg = path.PathData[i];


                Vector nextpt = seg.LastPt();
                if (nextpt != null)
                    {
                    pts.Add(nextpt);
                    // The flag at index k belongs to the segment that ends at pts[k]. A true flag
                    // therefore means the arc runs from pts[k-1] to pts[k].
                    isarc.Add(seg is SvgArcSegment);
                    }
                }
            return pts;
            }
        }
    }
