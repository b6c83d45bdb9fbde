// Example for 002_EvvaLio: a dimensioned plate with a hole, drawn with SvgRenderRect and
// written to the .svg file named on the command line.
using System;
using System.Drawing;
using SVGCREA;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("usage: SvgDemo <out.svg>");
            return 1;
        }
        // 1 model unit (mm) = 2 page units; model origin at page (20, 110), Y up.
        var drawing = new SvgRenderRect();
        drawing.Width = 200;
        drawing.Height = 130;
        drawing.InitandActivate(2, 2, 20, 110, "Arial", 4);
        SvgCreat.InitParam(true, true);
        drawing.SetStrokeWidth(0.5f);

        drawing.HorRect(0, 20, 60, 40);                   // plate 60 x 40, axis at y 20
        drawing.Cir(new PointF(40, 20), 8);               // hole of radius 8
        drawing.Text("Plate 1", new PointF(4, 30));

        drawing.InitAll(60);
        drawing.DimHor(0, 60, "B", 60, true);             // width below the plate
        drawing.DimVerR(0, 40, "H", 40, true);            // height right of the plate

        drawing.Write(args[0]);
        Console.WriteLine("wrote {0}: {1} elements", args[0], drawing.Children.Count);
        drawing.Dispose();
        return 0;
    }
}
