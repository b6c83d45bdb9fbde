/*
 * Static helpers that build Svg.NET elements (triangles, rectangles, quads, arcs) from drawing
 * coordinates in which Y grows upward, and convert each point through Xform into the pixel space
 * of the shared render target RI. RI has to be assigned before most members run, because they read
 * its offsets, scales, measuring objects and current stroke, fill and width. The addele flag
 * decides whether a new element stays in RI.Children or is only returned to the caller. RotateBy
 * and MirrorY work on segment points that have already been converted. Other members map a color
 * index through a fixed table, prepare a number-format culture and print path segments for
 * debugging.
 */
namespace SVGCREA
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    using GEOM;

    using EvvaLio;

    using Svg;
    using Svg.Pathing;

    using Color = System.Drawing.Color;

    public static class SvgCreat
    {
        public static SvgRenderRect ValidDocu;

        public static void InitParam(bool PreSettings_DimValue, bool PreSettings_DimParam)
        {
            // The flags are stored as 1 or 0; until InitParam runs, both fields keep their initial
            // value of -1.
            DimValue = PreSettings_DimValue ? 1 : 0;
            DimParam = PreSettings_DimParam ? 1 : 0;
        }

        public static SizeF MeasureString(string evaltx)
        {
            // Needs RI and its dummy graphics and font to exist; the layout width of 1000 caps
            // line wrapping, and GenericTypographic measures without the default GDI+ padding.
            return RI.dummyG.MeasureString(evaltx, RI.dummyFont, 1000, StringFormat.GenericTypographic);
        }

        public static SvgPath PrintInfo(this SvgPath path)
        {
            string pathinfo = "";
            // Builds one line of text per segment; segment kinds that match none of the casts
            // below add nothing.
            for (int i = 0; i < path.PathData.Count; i++)
            {
                SvgPathSegment sg = path.PathData[i];
                var sgm = sg as SvgMoveToSegment;
                var sgl = sg as SvgLineSegment;
                var sgc = sg as SvgCubicCurveSegment;
                var sga = sg as SvgArcSegment;
                var sgq = sg as SvgQuadraticCurveSegment;
                var sgcp = sg as SvgClosePathSegment;
                if (sgm != null)
                {
                    PointF start = sgm.Start;
                    string info = string.Format("\nMovesegment to: {0},{1}", start.X, start.Y);
                    pathinfo = pathinfo + info;
                }
                else if (sgl != null)
                {
                    PointF endpt = sgl.End;
                    string info = string.Format("\nLinesegment to: {0},{1}", endpt.X, endpt.Y);
                    pathinfo = pathinfo + info;
                }
                else if (sgcp != null)
                {
                    // A close segment carries no usable target of its own, so the path's first
                    // point is printed as the place the path returns to.
                    Vector firstpt = PathBuilder.FirstPt(path);

                    string info = string.Format("\nClosesegment to: {0},{1}", firstpt.X, firstpt.Y);
                    pathinfo = pathinfo + info;
                }
                else if (sga != null)
                {

                    string info = string.Format("\nArcsegment to (not interpreted yet)");
                    pathinfo = pathinfo + info;
                }
                else if (sgc != null)
                {

                    string info = string.Format("\nDrawbezier to (not interpreted yet)");
                    pathinfo = pathinfo + info;
                }
                else if (sgq != null)
                {
                    string info = string.Format("\nDrawbezierNoP2 to (not interpreted yet)");
                    pathinfo = pathinfo + info;
                }
            }

            // Shows the collected text in a modal dialog and then returns the unchanged path so
            // the call can sit inside a chain.
            MessageBox.Show(pathinfo);
            return path;
        }


        public static SvgPath RotateBy(this SvgPath pth, PointF cen, float ang_rad)
        {
            // Only the centre is converted; the segment points are assumed to be in render
            // coordinates already, so both must share one space.
            Xform(ref cen);

            // Start and End of each segment are rotated separately, so a point shared by two
            // neighbouring segments is moved once in each of them.
            for (int i = 0; i < pth.PathData.Count; i++)
            {
                SvgPathSegment sg = pth.PathData[i];
                Vector pstart = sg.Start.minus(cen);
                Vector pend = sg.End.minus(cen);

                pstart = pstart.rotateBy(ang_rad);
                pend = pend.rotateBy(ang_rad);

                sg.Start = cen.add(pstart);
                sg.End = cen.add(pend);
            }

            return pth;
        }

        /// <summary>
        /// Mirrors about the vertical line x = xcord; xcord is not converted, so it must already be
        /// in render coordinates.
        /// </summary>
        public static SvgPath MirrorY(this SvgPath pth, float xcord)
        {
            for (int i = 0; i < pth.PathData.Count; i++)
            {
                SvgPathSegment sg = pth.PathData[i];

                // Example: xcord 10 and X 4 give dist 6, so the new X is 16; a point on the axis
                // stays where it is.
                float dist = xcord - sg.Start.X;
                sg.Start = new PointF(xcord + dist, sg.Start.Y);
                dist = xcord - sg.End.X;
                sg.End = new PointF(xcord + dist, sg.End.Y);
            }
            return pth;
        }

        public static SvgPath AddArc(this SvgPath pth, System.Drawing.PointF p1, double ang, double radius, bool ccwsweep = false)
        {
            Xform(ref p1);
            // The radius is scaled by VScale only, so with unequal HScale and VScale the arc no
            // longer matches the horizontally scaled points.
            PathBuilder.AddArc(pth, p1.toV(), ang, radius * RI.VScale, ccwsweep);
            return pth;
        }

        public static SvgPath AddHalfCirc(this SvgPath pth, System.Drawing.PointF p1, double archeight, bool ccwsweep = false)
        {
            Xform(ref p1);
            // As in AddArc, the arc height is scaled by VScale.
            PathBuilder.AddHalfCirc(pth, p1.toV(), archeight * RI.VScale, ccwsweep);
            return pth;
        }


        public static System.Globalization.CultureInfo GetCinfo()
        {
            // The culture is created once and cached in cinfo; later calls return the same
            // instance.
            if (cinfo == null)
            {
                try
                {
                    // Clone is needed because GetCultureInfo returns a read-only culture, and the
                    // separators changed below can only be set on a writable copy.
                    cinfo = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.GetCultureInfo("en-US").Clone();
                }
                catch (Exception)
                {
                    cinfo = null;
                }

                // de-DE is tried only when the en-US lookup failed.
                if (cinfo == null)
                {
                    try
                    {
                        cinfo =
                            (System.Globalization.CultureInfo)System.Globalization.CultureInfo.GetCultureInfo("de-DE")
                                .Clone();
                    }
                    catch (Exception ex)
                    {
                        string info = string.Format("Fehler!!");
                        info += ex.Message;
                        MessageBox.Show(info);
                        cinfo = null;
                    }
                }

                var plotinfo = cinfo.NumberFormat;

                // Whichever culture was loaded, its decimal separator becomes "," and its group
                // separator "'", so both fallbacks format numbers the same way.
                plotinfo.NumberDecimalSeparator = ",";
                plotinfo.NumberGroupSeparator = "'";
            }

            return cinfo;
        }

        
        public static PointF Xform(ref PointF ptorig)
        {
            LoggerX.Log("X {0} Y {1}", ptorig.X, ptorig.Y);
            LoggerX.Log("xform topy {0} leftx {1}  scales {2} {3}", RI.TopY, RI.LeftX, RI.VScale, RI.HScale);


            // Flips the Y axis and applies offset and scale, e.g. TopY 100, VScale 2 and Y 10 give
            // 80; X is LeftX plus X times HScale.
            ptorig.Y = RI.TopY - ptorig.Y * RI.VScale;
            ptorig.X = RI.LeftX + ptorig.X * RI.HScale;
               // The point is also written back through the ref parameter, so the caller's
               // variable holds the converted value as well as the return.
               LoggerX.Log("X {0} Y {1}", ptorig.X, ptorig.Y);
            return ptorig;
        }

        public static GEOM.Vector Xform(ref GEOM.Vector ptorig)
        {
            // Same mapping as the PointF overload, without logging.
            ptorig.Y = RI.TopY - ptorig.Y * RI.VScale;
            ptorig.X = RI.LeftX + ptorig.X * RI.HScale;
            return ptorig;
        }


        private static PointF XformBack(PointF ptrans)
        {
            // Inverse of Xform: subtract the offset and divide by the scale, with the Y scale
            // negated to undo the axis flip.
            float x = (ptrans.X - RI.LeftX) / RI.HScale;
            float y = (ptrans.Y - RI.TopY) / (-RI.VScale);
            return new PointF(x, y);
        }

        private static PointF XformBack(GEOM.Vector ptrans)
        {
            float x = (ptrans.X - RI.LeftX) / RI.HScale;
            float y = (ptrans.Y - RI.TopY) / (-RI.VScale);
            return new PointF(x, y);
        }

        //vectors the coordinates of which are independent from refpoints or scaling
        private static GEOM.Vector XformVec(ref GEOM.Vector v)
        {
            // Only the sign of Y changes, matching the axis flip in Xform; e.g. (3, 2) becomes (3,
            // -2).
            v.Y *= -1;
            return v;
        }



        /// <summary>
        /// The render target every builder reads its offsets, scales and styles from; it is null
        /// until the caller assigns it.
        /// </summary>
        public static SvgRenderRect RI = null;

        public static SvgRenderRect nullRI = new SvgRenderRect(true);

        /// <summary>
        /// When false, Path removes the element RI.Path produced and Triang and Rect never add
        /// theirs, so the element exists only as the returned object.
        /// </summary>
        public static bool addele = false;

        public static int DimValue = -1;
        public static int DimParam = -1;

        public static float DimNoNe = short.MinValue;


        private static System.Globalization.CultureInfo cinfo = null;

        public static Color GetColor(int clrindx)
        {
            Color ret;
            // The mask keeps the index in 0 to 255, which matches the 256 entries of the table, so
            // any int selects a valid entry.
            clrindx &= 0xff;
            int[] color = new[] {
                0xff0000, //0
                0xff0000, 0xffff00, 0x00ff00, 0x00ffff, 0x0000ff, 0xff00ff, 0x000000, 0x808080, 0xc0c0c0,

                0xff0000, 0xff8080, 0xa60000, 0xa65353, 0x800000, 0x804040, 0x4d0000, 0x4d2626, 0x260000, 0x261313,
                0xff4000, 0xff9f80, 0xa62900, 0xa66853, 0x802000, 0x805040, 0x4d1300, 0x4d3026, 0x260a00, 0x261813,
                0xff8000, 0xffbf80, 0xa65300, 0xa67c53, 0x804000, 0x806040, 0x4d2600, 0x4d3926, 0x261300, 0x261d13,
                0xffbf00, 0xffdf80, 0xa67c00, 0xa69153, 0x806000, 0x807040, 0x4d3900, 0x4d4326, 0x261d00, 0x262113,
                0xffff00, 0xffff80, 0xa6a600, 0xa6a653, 0x808000, 0x808040, 0x4d4d00, 0x4d4d26, 0x262600, 0x262613,
                0xbfff00, 0xdfff80, 0x7ca600, 0x91a653, 0x608000, 0x708040, 0x394d00, 0x434d26, 0x1d2600, 0x212613,
                0x80ff00, 0xbfff80, 0x53a600, 0x7ca653, 0x408000, 0x608040, 0x264d00, 0x394d26, 0x132600, 0x1d2613,
                0x40ff00, 0x9fff80, 0x29a600, 0x68a653, 0x208000, 0x508040, 0x134d00, 0x304d26, 0x0a2600, 0x182613,
                0x00ff00, 0x80ff80, 0x00a600, 0x53a653, 0x008000, 0x408040, 0x004d00, 0x264d26, 0x002600, 0x132613,
                0x00ff40, 0x80ff9f, 0x00a629, 0x53a668, 0x008020, 0x408050, 0x004d13, 0x264d30, 0x00260a, 0x132618,
                0x00ff80, 0x80ffbf, 0x00a653, 0x53a67c, 0x008040, 0x408060, 0x004d26, 0x264d39, 0x002613, 0x13261d,
                0x00ffbf, 0x80ffdf, 0x00a67c, 0x53a691, 0x008060, 0x408070, 0x004d39, 0x264d43, 0x00261d, 0x132621,
                0x00ffff, 0x80ffff, 0x00a6a6, 0x53a6a6, 0x008080, 0x408080, 0x004d4d, 0x264d4d, 0x002626, 0x132626,
                0x00bfff, 0x80dfff, 0x007ca6, 0x5391a6, 0x006080, 0x407080, 0x00394d, 0x26434d, 0x001d26, 0x132126,
                0x0080ff, 0x80bfff, 0x0053a6, 0x537ca6, 0x004080, 0x406080, 0x00264d, 0x26394d, 0x001326, 0x131d26,
                0x0040ff, 0x809fff, 0x0029a6, 0x5368a6, 0x002080, 0x405080, 0x00134d, 0x26304d, 0x000a26, 0x131826,
                0x0000ff, 0x8080ff, 0x0000a6, 0x5353a6, 0x000080, 0x404080, 0x00004d, 0x26264d, 0x000026, 0x131326,
                0x4000ff, 0x9f80ff, 0x2900a6, 0x6853a6, 0x200080, 0x504080, 0x13004d, 0x30264d, 0x0a0026, 0x181326,
                0x8000ff, 0xbf80ff, 0x5300a6, 0x7c53a6, 0x400080, 0x604080, 0x26004d, 0x39264d, 0x130026, 0x1d1326,
                0xbf00ff, 0xdf80ff, 0x7c00a6, 0x9153a6, 0x600080, 0x704080, 0x39004d, 0x43264d, 0x1d0026, 0x211326,
                0xff00ff, 0xff80ff, 0xa600a6, 0xa653a6, 0x800080, 0x804080, 0x4d004d, 0x4d264d, 0x260026, 0x261326,
                0xff00bf, 0xff80df, 0xa6007c, 0xa65391, 0x800060, 0x804070, 0x4d0039, 0x4d2643, 0x26001d, 0x261321,
                0xff0080, 0xff80bf, 0xa60053, 0xa6537c, 0x800040, 0x804060, 0x4d0026, 0x4d2639, 0x260013, 0x26131d,
                0xff0040, 0xff809f, 0xa60029, 0xa65368, 0x800020, 0x804050, 0x4d0013, 0x4d2630, 0x26000a, 0x261318,

                0x545454, 0x767676, 0x989898, 0xbbbbbb, 0xdddddd, 0xdddddd
        };

            int colorValue = color[clrindx];
            // Each entry packs red, green and blue as 0xRRGGBB, e.g. 0x123456 gives R 0x12, G 0x34
            // and B 0x56; the color is created fully opaque.
            int colorValueR = (colorValue >> 16);
            int colorValueG = (colorValue >> 8) & 0xff;
            int colorValueB = colorValue & 0xff;


            ret = Color.FromArgb(colorValueR, colorValueG, colorValueB);

            return ret;
        }


        public static void SetStroke(this SvgElement ele, int clrindx)
        {
            // Only the stroke is set; the fill of the element is left as it was.
            ele.Stroke = new SvgColourServer(GetColor(clrindx));
        }

        public static void SetColor(this SvgElement ele, int clrindx)
        {
            // Both SetColor overloads only set the stroke, just as SetStroke does.
            SetStroke(ele, clrindx);
        }

        public static void SetColor(this SvgElement ele, System.Drawing.Color clr)
        {
            SetStroke(ele, clr);
        }

        public static void SetStroke(this SvgElement ele, System.Drawing.Color clr)
        {
            ele.Stroke = new SvgColourServer(clr);
        }

        public static void SetFill(this SvgElement ele, System.Drawing.Color clr)
        {
            ele.Fill = new SvgColourServer(clr);
        }

        public static SvgPath VerRect(float x_cord_axis, float y_bottom_cord, float width, float height)
        {
            // The rectangle is centred on x_cord_axis and rests on y_bottom_cord, e.g. axis 10 and
            // width 4 give vertical edges at 8 and 12.
            XLine lca = XLine.Vertical(x_cord_axis - width * 0.5f);
            XLine lcb = XLine.Vertical(x_cord_axis + width * 0.5f);
            XLine lla = XLine.Horizontal(y_bottom_cord);
            XLine llb = XLine.Horizontal(y_bottom_cord + height);
            // Arguments are passed as top, bottom, left, right, so the line at y_bottom_cord plus
            // height becomes the top edge.
            return Path(llb, lla, lca, lcb);
        }

        public static SvgPath HorRect(float x_cord_left, float y_axis_cord, float width, float height)
        {
            // Despite their names, ltop and lbot are the left and right edges at x_cord_left and
            // x_cord_left plus width, while lleft and lright are the lower and upper edges centred
            // on y_axis_cord.
            XLine ltop = XLine.Vertical(x_cord_left);
            XLine lbot = XLine.Vertical(x_cord_left + width);
            XLine lleft = XLine.Horizontal(y_axis_cord - height * 0.5f);
            XLine lright = XLine.Horizontal(y_axis_cord + height * 0.5f);
            return Path(lright, lleft, ltop, lbot);
        }


        public static SvgPath Path(XLine top, XLine bottom, XLine left, XLine right)
        {
            // Corners come from intersecting the four edge lines and are passed clockwise from top
            // left; warc 0 gives straight sides.
            Vector tl = top.inters(left);
            Vector tr = top.inters(right);
            Vector br = bottom.inters(right);
            Vector bl = bottom.inters(left);

            return Path(tl, tr, br, bl, 0);
        }


        public static SvgPath Path(Vector sp, Vector p2, Vector p3, Vector p4, int warc)
        {
            // The Vector overload always converts its points through Xform.
            return Path((PointF)sp, (PointF)p2, (PointF)p3, (PointF)p4, warc, true);
        }


        public static SvgPath Path(PointF cen, float width, float height, int warc)
        {
            // The top corners take plus height/2 because drawing coordinates grow upward; Xform
            // flips them later.
            PointF tl = cen.addXY(-width / 2, +height / 2);
            PointF tr = cen.addXY(width / 2, +height / 2);
            PointF br = cen.addXY(width / 2, -height / 2);
            PointF bl = cen.addXY(-width / 2, -height / 2);
            return Path(tl, tr, br, bl, warc);
        }



        /// <summary>
        ///     makes a svgpath in the shape of a triangle
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="pt3"></param>
        /// <returns></returns>
        public static SvgPath Triang(PointF pt1, PointF pt2, PointF pt3)
        {
            SvgPath pth = new SvgPath();
            // Start and AddPoint convert each point through Xform, so all three corners are given
            // in drawing coordinates.
            pth.Start(pt1);

            pth.AddPoint(pt2);
            pth.AddPoint(pt3);

            pth.Close();
            // The current stroke, width and fill of RI are copied onto the triangle.
            pth.Stroke = RI.strokeclr;
            pth.StrokeWidth = RI.strokewidth;
            pth.Fill = RI.fillclr;
            if (addele)
                RI.Children.Add(pth);


            return pth;
        }


        /// <summary>
        ///     makes a svg rectangle
        /// </summary>
        public static SvgRectangle Rect(PointF pt1, PointF pt3)
        {
            Xform(ref pt1);
            Xform(ref pt3);

            // Expects pt1 lower left and pt3 upper right in drawing coordinates; after the Y flip,
            // pt4 is the upper-left corner SVG places the rectangle from.
            PointF pt4 = new PointF(pt1.X, pt3.Y);

            SvgRectangle rct = new SvgRectangle();
            rct.Width = pt3.X - pt1.X;
            // Example: TopY 100, VScale 1, pt1 Y 0 and pt3 Y 20 become 100 and 80, giving height
            // 20 with the rectangle's Y at 80.
            rct.Height = pt1.Y - pt3.Y;
            rct.X = pt4.X;
            rct.Y = pt4.Y;

            rct.Stroke = RI.strokeclr;
            rct.StrokeWidth = RI.strokewidth;
            rct.Fill = RI.fillclr;
            if (addele)
                RI.Children.Add(rct);
            return rct;
        }

        /// <summary>
        ///     sets the start of an svgpath
        /// </summary>
        /// <param name="pth"> the path</param>
        /// <param name="pt"> the start of the path</param>
        /// <returns></returns>
        public static SvgPath Start(this SvgPath pth, PointF pt)
        {
            Xform(ref pt);

            PathBuilder.Start(pth, pt.toV());
            return pth;
        }

        /// <summary>
        ///     appends a coordinate to an existing svgpath
        /// </summary>
        /// <param name="pth">the path</param>
        /// <param name="p1">the point to append</param>
        /// <returns></returns>
        public static SvgPath AddPoint(this SvgPath pth, PointF p1)
        {
            Xform(ref p1);

            pth.AddVertex(p1.toV());
            return pth;
        }

        public static SvgPath AddPoints(this SvgPath pth, Vector p1, Vector p2, Vector p3, Vector p4)
        {
            // The path is opened first and closed after the last vertex; p1 is required, and any
            // null among p2 to p4 is skipped without breaking the shape.
            pth.Open();
            Xform(ref p1);
            pth.AddVertex(p1);
            if (p2 != null)
            {
                Xform(ref p2);
                pth.AddVertex(p2);
            }

            if (p3 != null)
            {
                Xform(ref p3);
                pth.AddVertex(p3);
            }

            if (p4 != null)
            {
                Xform(ref p4);
                pth.AddVertex(p4);
            }

            pth.Close();

            return pth;
        }

        /// <summary>
        ///     creates a svgpath in the shape of a (possibly warped) quad
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="warc">arch height for warping in host unit</param>
        /// <returns></returns>
        public static SvgPath Path(PointF sp, PointF p2, PointF p3, PointF p4, int warc, bool xform=true)
        {
            // RI.Path builds the quad and places it in RI.Children; the line below takes it out
            // again when addele is false.
            SvgPath pth = RI.Path(sp, p2, p3, p4, warc, xform);
            if (!addele)
                RI.Children.Remove(pth);
            return pth;
        }

        public static void Erase(SvgElement ele)
        {
            // A null element is ignored, and nothing is removed while addele is false.
            if (ele == null)
                return;
            if (addele)
                RI.Children.Remove(ele);
        }

        public static SvgElement Applyprops(this SvgElement ele)
        {
            // Copies the current style of RI onto any element and returns it so the call can be
            // chained.
            ele.Stroke = RI.strokeclr;
            ele.Fill = RI.fillclr;
            ele.StrokeWidth = RI.strokewidth;
            return ele;
        }
    }
}
