/*
 * Checks the SVG drawing helpers against hand-computed page coordinates. A drawing is activated
 * with scale 2 and page origin (10, 100), and shapes, texts and dimensions made through it have
 * their SVG attributes compared with the mapped numbers. The label settings live in static
 * SvgCreat state, which the dimension test changes and NewDrawing sets back. Path-builder
 * extension methods are checked on bare SvgPath and SvgGroup objects. The last test covers the
 * GEOM line and vector intersection and offset math without any drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GEOM;
using Svg;
using Svg.Pathing;
using SVGCREA;
using Xunit;

namespace LandaTro.Tests
{
    public class SvgDrawingTests
    {
        // Scale 2, page origin (10, 100): (x, y) maps to (10 + 2x, 100 - 2y).
        static SvgRenderRect NewDrawing()
        {
            var r = new SvgRenderRect();
            r.InitandActivate(2, 2, 10, 100, "Arial", 3);
            // Label settings are static, so every drawing sets them back to showing both name and
            // value, the "L=10" form, whatever an earlier test left behind.
            SvgCreat.InitParam(true, true);
            return r;
        }

        static PointF P(float x, float y) => new PointF(x, y);

        /// <summary>
        /// Close-path segments are dropped and each remaining segment gives its end point, so a
        /// closed rectangle yields exactly its four corners.
        /// </summary>
        static List<PointF> Corners(SvgPath p) =>
            p.PathData.Where(s => !(s is SvgClosePathSegment)).Select(s => s.End).ToList();

        [Fact]
        public void Shapes_land_where_Xform_maps_them_and_the_document_writes_as_svg()
        {
            var r = NewDrawing();
            var line = r.Line(P(0, 0), P(10, 5));
            // (0, 0) maps to (10 + 0, 100 - 0) = (10, 100), and (10, 5) maps to (10 + 20, 100 -
            // 10) = (30, 90).
            Assert.Equal(new[] { 10f, 100f, 30f, 90f }, new[] { line.StartX.Value, line.StartY.Value, line.EndX.Value, line.EndY.Value });

            // Page corners 76 and 84 map back to model y 12 and 8, so the rectangle spans x 0 to
            // 20 and is centred on y 10 with width 4.
            var rect = r.HorRect(0, 10, 20, 4);
            Assert.Equal(new[] { P(10, 76), P(50, 76), P(50, 84), P(10, 84) }, Corners(rect));
            // Page x 26 to 34 maps back to model x 8 to 12, centred on 10 with width 4, and page y
            // 60 to 100 maps back to model y 20 to 0.
            var ver = r.VerRect(10, 0, 4, 20);
            Assert.Equal(new[] { P(26, 60), P(34, 60), P(34, 100), P(26, 100) }, Corners(ver));

            var arc = new SvgPath();
            // The path is never added to r, yet its end comes out at the mapped (30, 100) and its
            // radius is 5 doubled to 10, so the active drawing's mapping reaches plain path
            // building.
            arc.Start(P(0, 0)).AddArc(P(10, 0), Math.PI, 5);
            var seg = Assert.IsType<SvgArcSegment>(arc.PathData[1]);
            Assert.Equal(P(30, 100), seg.End);
            Assert.Equal(10, seg.RadiusX);

            // Colour index 8 is the dark gray after 7, and -1 masks to the last index, 255.
            r.SetStrokeClr(8);
            Assert.Equal(Color.FromArgb(0x80, 0x80, 0x80), ((SvgColourServer)r.Line(P(0, 0), P(1, 1)).Stroke).Colour);
            Assert.Equal(Color.FromArgb(0xDD, 0xDD, 0xDD), SvgCreat.GetColor(-1));
            // A drawing that was never initialised shows exactly one message box from Labelit;
            // DismissingBoxes closes it so the test does not hang.
            Assert.Single(TestData.DismissingBoxes(() => new SvgRenderRect().Labelit("1", P(0, 0))));

            // Centre (5, 5) maps to (20, 90), and radius 3 doubles to 6.
            var cir = r.Cir(P(5, 5), 3);
            Assert.Equal(new[] { 20f, 90f, 6f }, new[] { cir.CenterX.Value, cir.CenterY.Value, cir.Radius.Value });

            // Left-aligned text is anchored at the mapped point itself.
            var left = r.Text("AB", P(5, 5));
            Assert.Equal(20, left.X[0].Value);
            Assert.Equal(90, left.Y[0].Value);
            // Mid alignment moves the anchor left by half the measured width of the string,
            // checked to three decimals.
            var mid = r.Text("AB", P(5, 5), eHorAlign.Mid);
            Assert.True(mid.X[0].Value < 20);
            Assert.Equal(20 - mid.X[0].Value, SvgCreat.MeasureString("AB").Width / 2, 3);
            int count = r.Children.Count;
            // With needbox two children are added, the frame path first, so the frame sits at
            // index count.
            r.Text("AB", P(5, 5), needbox: true);
            var box = Assert.IsType<SvgPath>(r.Children[count]); // the frame, then the text
            Assert.Equal(count + 2, r.Children.Count);
            // The frame starts 3 page units left of and below the text anchor (20, 90).
            Assert.Equal(P(17, 93), (PointF)box.FirstPt());

            var block = SvgDocument.FromSvg<SvgDocument>("<svg xmlns=\"http://www.w3.org/2000/svg\"><text x=\"1\" y=\"2\">b</text></svg>");
            var blocktext = (SvgText)block.Children[0];
            // The block is placed by adding transforms to its elements, so the parsed text gains
            // two transforms.
            r.AddBlock(block, 5, 6, 2, "k");
            Assert.Equal(2, blocktext.Transforms.Count); // scale and translate

            Assert.Contains(line, r.Children);
            Assert.Contains(rect, r.Children);
            string svg;
            using (var ms = new MemoryStream())
            {
                r.Write(ms);
                // Write leaves the stream at its end, so it is rewound before reading.
                ms.Position = 0;
                svg = new StreamReader(ms).ReadToEnd();
            }
            Assert.Contains("<line", svg);
            Assert.Contains("<circle", svg);
            Assert.Contains(">AB</text>", svg);
            // The written text must parse back as an SVG document.
            Assert.NotNull(SvgDocument.FromSvg<SvgDocument>(svg));
        }

        [Fact]
        public void Dimensions_draw_lines_ticks_and_the_text_the_modes_ask_for()
        {
            var r = NewDrawing();
            r.InitAll(20);
            int before = r.Children.Count;
            // The span is model x 0 to 10, page x 10 to 30, and the label joins name and value as
            // "L=10".
            var tx = r.DimHor(0, 10, "L", 10, true);
            Assert.Equal("L=10", tx.Text);
            // Only children added after before are counted, so shapes drawn earlier do not count.
            var lines = r.Children.Skip(before).OfType<SvgLine>().ToList();
            Assert.Equal(5, lines.Count); // dimension line, two extension ticks, two 45 degree ticks
            // The first row lies one gap (5 page units) below y 0: page y 105.
            Assert.Equal(105, lines[0].StartY.Value, 3);
            Assert.Equal(105, lines[0].EndY.Value, 3);
            // The dimension line overhangs both measured ends, page 10 and 30.
            Assert.True(lines[0].StartX.Value < 10 && lines[0].EndX.Value > 30);

            var ver = r.DimVerR("H1", 0, 10, "H", 10, true);
            Assert.Equal("H=10", ver.Text);
            // Rows are looked up by the key given to DimVerR, and an unknown key gives 0.
            Assert.Equal(22.5f, r.FindDimRow("H1"));
            Assert.Equal(0, r.FindDimRow("none"));

            // In eBar mode the text is the label alone, with no value appended.
            Assert.Equal("d", r.DimMake(P(0, 0), P(4, 0), P(4, 1), "d", 4, 0, eDimMode.eBar).Text);
            // A zero-length span draws nothing and returns null.
            Assert.Null(r.DimHor(0, 0, 0, "zero", 0));

            // Modes from LeftPart on draw one plain line in the alternate colour.
            before = r.Children.Count;
            r.DimMake(P(0, 0), P(4, 0), P(4, 1), "p", 4, 0, eDimMode.LeftPart);
            Assert.Single(r.Children.Skip(before).OfType<SvgLine>());
            before = r.Children.Count;
            r.DimMake(P(0, 0), P(4, 0), P(4, 1), "b", 4, 0, eDimMode.BladeAndMidRed);
            Assert.Single(r.Children.Skip(before).OfType<SvgLine>());

            // The first flag shows the value and the second the name: name only gives "L", value
            // only "10", neither "....".
            SvgCreat.InitParam(false, true);
            Assert.Equal("L", r.DimHor(0, 0, 10, "L", 10).Text);
            SvgCreat.InitParam(true, false);
            Assert.Equal("10", r.DimHor(0, 0, 10, "L", 10).Text);
            SvgCreat.InitParam(false, false);
            Assert.Equal("....", r.DimHor(0, 0, 10, "L", 10).Text);
            SvgCreat.InitParam(true, true);
            // The value is written with a decimal comma.
            Assert.Equal("L=2,5", r.DimHor(0, 0, 10, "L", 2.5f).Text);

            // The text keeps the same gap to its dimension line wherever the line lies.
            var near = r.DimHor(0, -30, 30, "B", 60);
            var far = r.DimHor(0, 70, 130, "B", 60);
            Assert.Equal(near.X[0].Value + 200, far.X[0].Value, 3);
            Assert.Equal(near.Y[0].Value, far.Y[0].Value, 3);
        }

        /// <summary>
        /// Expects at least one point: the first starts the path and every further point adds a
        /// vertex.
        /// </summary>
        static SvgPath Polyline(params Vector[] pts)
        {
            var p = new SvgPath();
            p.Start(pts[0]);
            foreach (var v in pts.Skip(1))
                p.AddVertex(v);
            return p;
        }

        [Fact]
        public void PathBuilder_offsets_appends_moves_and_changes_points()
        {
            var axis = Polyline(new Vector(0, 0), new Vector(10, 0), new Vector(10, 10));
            // Width 2 puts the outline 1 unit to each side of the axis, with a mitred corner at
            // (10, 0) and ends that are not extended.
            axis.OffsetedAxis(2);
            // LastPt gives null for the closing segment, so it is filtered out.
            var pts = axis.PathData.Select(s => s.LastPt()).Where(v => v != null).Select(v => (PointF)v).ToList();
            Assert.Equal(new[] { P(0, 1), P(9, 1), P(9, 10), P(11, 10), P(11, -1), P(0, -1) }, pts);
            Assert.IsType<SvgClosePathSegment>(axis.PathData.Last());
            Assert.Equal(6, axis.OffsetedPts(1).Count); // the closing segment adds no point

            // A Vector taken over as the cursor keeps its coordinates when Vector2 points follow.
            var held = new Vector(1, 1);
            var cursor = new SvgPath();
            cursor.Start(held);
            cursor.AddVertex(new System.Numerics.Vector2(5, 5));
            // PathData[1] is the arc checked below, so every Start begins the path anew instead of
            // adding further moves.
            cursor.Start(held);
            cursor.Start(new System.Numerics.Vector2(7, 7));
            Assert.Equal(P(1, 1), (PointF)held);
            // A half circle on a vertical chord turns its ellipse along the chord.
            cursor.AddHalfCirc(new Vector(7, 17), 3);
            Assert.Equal(90, Assert.IsType<SvgArcSegment>(cursor.PathData[1]).Angle, 3);

            var a = Polyline(new Vector(0, 0), new Vector(1, 0));
            var b = Polyline(new Vector(5, 5), new Vector(6, 6));
            // b's opening move becomes a line segment from (5, 5) to (5, 5), so the joined path
            // stays one continuous chain of 4 segments.
            a.AppendEnd(b);
            Assert.Equal(4, a.PathData.Count);
            var bridge = Assert.IsType<SvgLineSegment>(a.PathData[2]);
            Assert.Equal(P(5, 5), bridge.Start);
            Assert.Equal(P(5, 5), bridge.End);

            // Every segment shifts: (0, 0) becomes (1, 2) and (6, 6) becomes (7, 8).
            Assert.True(a.Move(1, 2));
            Assert.Equal(P(1, 2), a.PathData[0].Start);
            Assert.Equal(P(7, 8), a.PathData[3].End);

            var g = new SvgGroup();
            var cir = new SvgCircle { CenterX = 1, CenterY = 1 };
            var line = new SvgLine { StartX = 0, StartY = 0, EndX = 1, EndY = 1 };
            g.Children.Add(cir);
            g.Children.Add(line);
            // Moving a group shifts the circle centre and both line ends of its children by (3,
            // 4).
            g.Move(3, 4);
            Assert.Equal(new[] { 4f, 5f, 3f, 4f, 4f, 5f }, new[] { cir.CenterX.Value, cir.CenterY.Value, line.StartX.Value, line.StartY.Value, line.EndX.Value, line.EndY.Value });

            Assert.True(a.ChangePt(1, new Vector(3, 3)));
            Assert.Equal(P(3, 3), a.PathData[1].End);
            // An index past the segment list is refused, and after Close so is the closing
            // segment, which has no point to change.
            Assert.False(a.ChangePt(9, new Vector(3, 3)));
            a.Close();
            Assert.False(a.ChangePt(a.PathData.Count - 1, new Vector(3, 3)));

            var parsed = SvgDocument.FromSvg<SvgDocument>("<svg xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M1 2 L6 2 L6 8\"/><text x=\"1\" y=\"2\">t</text></svg>");
            var path = (SvgPath)parsed.Children[0];
            var arcs = new List<bool>();
            // Points lists the vertices of a parsed path, and arcs receives the arc flags.
            Assert.Equal(new[] { P(1, 2), P(6, 2), P(6, 8) }, path.Points(ref arcs).Select(v => (PointF)v));
            Assert.Equal(P(1, 2), (PointF)path.FirstPt());
            Assert.True(path.ChangePt(0, new Vector(0, 2)));
            Assert.Equal(P(0, 2), (PointF)path.FirstPt());
            Assert.True(parsed.Move(1, 1)); // a text without transforms
            Assert.Equal(2, ((SvgText)parsed.Children[1]).X[0].Value);

            var curves = (SvgPath)SvgDocument.FromSvg<SvgDocument>("<svg xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M0 0 C1 1 2 1 3 0 Q4 1 5 0\"/></svg>").Children[0];
            // Curve segments move without any message box, and their control points shift too.
            Assert.Empty(TestData.DismissingBoxes(() => curves.Move(1, 1)));
            var cubic = Assert.IsType<SvgCubicCurveSegment>(curves.PathData[1]);
            var quad = Assert.IsType<SvgQuadraticCurveSegment>(curves.PathData[2]);
            Assert.Equal(new[] { P(2, 2), P(3, 2), P(4, 1), P(5, 2), P(6, 1) },
                new[] { cubic.FirstControlPoint, cubic.SecondControlPoint, cubic.End, quad.ControlPoint, quad.End });
        }

        [Fact]
        public void Line_and_XLine_intersections_and_offsets()
        {
            var diag = new Line(new Vector(0, 0), new Vector(10, 10));
            // The two diagonals of the 10 by 10 square cross at its centre.
            Assert.Equal(P(5, 5), (PointF)diag.inters(new Line(new Vector(0, 10), new Vector(10, 0))));
            // XLine.Horizontal(3) is the line y = 3 and XLine.Vertical(4) is x = 4, crossing at
            // (4, 3).
            Assert.Equal(P(4, 3), (PointF)XLine.Horizontal(3).inters(XLine.Vertical(4)));
            Assert.Equal(P(7, 7), (PointF)XLine.Vertical(7f).inters(diag));
            // Parallel lines give the zero vector.
            Assert.Equal(P(0, 0), (PointF)diag.inters(new Line(new Vector(0, 1), new Vector(10, 11))));

            // A horizontal line running in +x, offset by 2, moves up to y = 2.
            var off = new Line(new Vector(0, 0), new Vector(10, 0)).offset(2);
            Assert.Equal(0, off.startPt.X, 5);
            Assert.Equal(2, off.startPt.Y, 5);
            Assert.Equal(10, off.endPt.X, 5);
            // The start moves 3 units along (0, 5), giving (0, 3), not perpendicular to the
            // diagonal.
            var along = diag.offset(3, new Vector(0, 5));
            Assert.Equal(P(0, 3), (PointF)along.startPt);

            // The segments cross inside both, so the call returns true and x is their crossing
            // point (1, 1).
            Assert.True(Vector.inters(new Vector(0, 0), new Vector(2, 2), new Vector(0, 2), new Vector(2, 0), out var x));
            Assert.Equal(P(1, 1), (PointF)x);
            Assert.Equal(90, angH.Deg(new Vector(0, 3).angle()), 3);
            // A quarter turn of (1, 0) gives (0, 1), so positive angles turn counter-clockwise.
            var turned = new Vector(1, 0).rotateBy(Math.PI / 2);
            Assert.Equal(0, turned.X, 5);
            Assert.Equal(1, turned.Y, 5);
        }
    }
}
