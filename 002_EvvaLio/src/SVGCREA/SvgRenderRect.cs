/*
 * Builds an SVG drawing in model coordinates on top of an SvgDocument. Each primitive maps its
 * points through a per-instance scale-and-origin transform that flips Y, styles the new element
 * with the current stroke, fill and width, and appends it to the document's children unless
 * AddToChilds is off. Text placement measures strings against a font held on a small off-screen
 * bitmap, so a font must be set through SetFont or InitandActivate before any text, dimension
 * label or text box is made. The dimension methods keep counters of stacked horizontal, left and
 * right dimension rows plus a remembered last point, and then hand the geometry to DimMake, which
 * draws lines, ticks and the label through Line and Text. DimMake undoes its style changes with
 * MarkProps/RestoreProps, whose saved values live in static fields shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Svg;
using Svg.Pathing;
using Svg.Transforms;
using GEOM;

using LOGGER = EvvaLio.LoggerX;


namespace SVGCREA
{
  /// <summary>
  /// An SvgDocument that also carries its own drawing state, so the drawing methods append straight
  /// into this document's Children.
  /// </summary>
  public class SvgRenderRect: SvgDocument, IDisposable
  {
    /// <summary>
    /// The 10x10 bitmap and its Graphics are never drawn on for output; they only give
    /// MeasureString and FontInfo a device to measure text against.
    /// </summary>
    public Image dummyImg = null;
    public  Graphics dummyG = null;

    /// <summary>
    /// Face and size of the font currently loaded. The size starts at -1, so the first SetFont call
    /// always creates a font.
    /// </summary>
    private string fontfaceC = "";
    private float fontsizeC = -1;

    /// <summary>
    /// Model-to-output multipliers used by Xform; Hormm/Vermm divide by them, so neither may be
    /// zero once drawing starts.
    /// </summary>
    public float HScale=0;
    public float VScale=0;
    /// <summary>
    /// Output-space origin: a model point (0,0) lands at (LeftX, TopY), and larger model Y moves up
    /// the page.
    /// </summary>
    public float LeftX, TopY;

    /// <summary>
    /// When false, the drawing methods still build and return elements but do not attach them,
    /// leaving placement to the caller.
    /// </summary>
    public bool AddToChilds = true;

    /// <summary>
    /// Both are replaced together by SetFont. Text, TextBox, TextV2, Labelit and TxtInfo stop with
    /// a message box while dummyFont is null.
    /// </summary>
    public FontInfo finfo;
    public Font dummyFont;
    /// <summary>
    /// Current style copied onto each new element. A colour with zero alpha is stored as
    /// SvgPaintServer.None rather than as a colour.
    /// </summary>
    public SvgPaintServer strokeclr, fillclr;
    public float strokewidth;
    /// <summary>
    /// Gap in output units between stacked dimension rows. It is turned into model units with
    /// Hormm/Vermm, so rows stay the same distance apart at any scale.
    /// </summary>
    public float Dim_dimgap = 5;
    /// <summary>
    /// Checked only by DimVerR and DimVerL; the horizontal and chained dimension methods draw
    /// regardless.
    /// </summary>
    public bool Dim_enabled = true;

    /// <summary>
    /// Tick sizes, text gap, extension and colours used by DimMake; changed through SetDimStyle,
    /// SetDimSizes and SetDimStyleColors.
    /// </summary>
    DimStyle ds = new DimStyle(1.5f, 1f, 0.9f, 1);

    /// <summary>
    /// A single static save slot for MarkProps/RestoreProps, shared by all instances: a second
    /// MarkProps before RestoreProps overwrites the first saved style.
    /// </summary>
    private static SvgPaintServer strokeclr_save, fillclr_save;
    private static float strokewidth_save;

    public SvgRenderRect(PictureBox pb)
    {
      // The size is taken from the PictureBox, and TopY is set to that height, so model Y=0 is the
      // bottom edge and the drawing is registered as the active renderer.
      constru();
      Width = pb.Width;
      Height = pb.Height;
      this.InitandActivate(1f, 1f, 0, Height, "Arial", 15f);
    }
    public SvgRenderRect(string path)
    {
      // This constructor sets no font, so text calls show the null-font message until SetFont or
      // InitandActivate is called.
      constru();
      SvgDocument newb = SvgDocument.Open(path);
      // Moves the file's top-level elements under one group with ID FROMFI, so the loaded content
      // can be found as a single unit.
      SvgGroup g = new SvgGroup();
      g.ID = "FROMFI";
      Children.Add(g);
      foreach (var item in newb.Children)
        g.Children.Add(item);
      
    }


    public SvgRenderRect(bool isnull = false)
    {
      // A font (Arial 2.82) is loaded only when the argument is true; otherwise text methods need
      // a later SetFont.
      constru(isnull);
    }
    /// <summary>
    /// Releases the measuring bitmap and its Graphics. Text can no longer be measured afterwards.
    /// </summary>
    public void Dispose()
    {
      dummyG?.Dispose();
      dummyImg?.Dispose();
    }
    public void constru(bool isnull = false)
    {
      // Sets up the measuring surface in pixel units and default style: black stroke, white fill,
      // width 0.02, unit scales. The origin fields are left at zero.
      dummyImg = new Bitmap(10, 10);
      dummyG = Graphics.FromImage(dummyImg);
      dummyG.PageUnit = GraphicsUnit.Pixel;

      strokeclr = new SvgColourServer(System.Drawing.Color.Black);
      fillclr = new SvgColourServer(System.Drawing.Color.White);
      strokewidth = 0.02f;
      HScale = 1;
      VScale = 1;
      if (isnull)
          SetFont("Arial", 2.82f);
    }


    public void AddBlock(string path, float dx, float dy, float sc,string idprefix)
    {
      // Loads the SVG file and merges it with the same offset, scale and ID prefix rules as the
      // SvgDocument overload.
      SvgDocument newb = SvgDocument.Open(path);
      AddBlock(newb, dx, dy, sc,idprefix);
    }
    public void AddBlock(Stream stre, float dx, float dy, float sc, string idprefix)
    {
      // A null stream is ignored silently, so a missing embedded resource adds nothing instead of
      // throwing.
      if (stre == null)
        return;
      SvgDocument newb = SvgDocument.Open<SvgDocument>(stre);
      AddBlock(newb, dx, dy, sc,idprefix);
    }
    /// <summary>
    /// Moves every top-level element of docs into this document, offsets it by dx,dy and scales it
    /// by sc, and renames IDs with "_" + idprefix so FindById can locate them later.
    /// </summary>
    public void AddBlock(SvgDocument docs, float dx, float dy, float sc,string idprefix)
    {
      // At scale 1 the offset is applied through PathBuilder.Move and the elements keep their
      // existing transforms.
      if (sc == 1)
        PathBuilder.Move(docs, dx, dy);
      foreach (var item in docs.Children)
      {
        var svgtext = item as SvgText;
        if (sc != 1)
        {
          // For text, the existing rotation is read before the transform list is cleared, so it
          // can be added back afterwards.
          float rotation = 0;
          if (svgtext != null)
          {
            rotation = PathBuilder.Rotation(svgtext);
          }
          if (item.Transforms == null)
            item.Transforms = new SvgTransformCollection();
          // Any transform the element already had is dropped when scaling; only scale, translate
          // and an optional text rotation remain.
          item.Transforms.Clear();
          SvgScale sc1=new SvgScale(sc);
          // Under SVG transform order the translate is applied inside the scale, so it is divided
          // by sc to give a final shift of exactly dx,dy; with sc=2 and dx=10 the translate is 5
          // and the shift after scaling is 10.
          float dx1=1f/sc;
          SvgTranslate tr1 = new SvgTranslate(dx*dx1, dy*dx1);
          item.Transforms.Add(sc1);
          item.Transforms.Add(tr1);
          if (rotation != 0 && svgtext != null)
          {
            // The rotation is restored about the text's first X,Y coordinate.
            SvgRotate sc2 = new SvgRotate(rotation,(float)svgtext.X.First(),(float)svgtext.Y.First() );
            item.Transforms.Add(sc2);
          }
        }

        // For a group, only its direct children get the prefix; the group's own ID and deeper
        // descendants keep their names.
        if (item is SvgGroup)
        {
          SvgGroup sgr = item as SvgGroup;
          foreach (var item2 in sgr.Children)
          {
            if (item2.ID != null)
              item2.ID = "_"+idprefix+item2.ID;
          }
        }
        else
        {
          if (item.ID != null)
            item.ID = "_" + idprefix + item.ID;
        }
          

        this.Children.Add(item);
      }
    }
    /// <summary>
    /// Looks up an element renamed by AddBlock: it builds the same "_" + idprefix + id form, checks
    /// top-level elements and the direct children of top-level groups, and returns the first match
    /// or null.
    /// </summary>
    public SvgElement FindById(string id, string idprefix)
    {
      string wantedid = "_" + idprefix + id;
      foreach (var item in Children)
      {
        if (item.ID == wantedid)
          return item;
        SvgGroup sgr = item as SvgGroup;
        if (sgr!=null)
          foreach (var item2 in sgr.Children)
          {
            if (item2.ID==wantedid)
              return item2;
          }
      }
      return null;
    }

    public void SetScales(float hscale, float vscale)
    {
      // Only stores the values; existing elements are not rescaled, so this should be called
      // before drawing.
      HScale = hscale;
      VScale = vscale;
      if (HScale == 0)
        MessageBox.Show("nagyaba");
    }

    /// <summary>
    /// Tells whether a style would draw anything; with checkonlycontour only the stroke counts.
    /// </summary>
    public bool HasGraphics(SvgStyle sty,bool checkonlycontour=false)
    {
      if (checkonlycontour)
        return (sty.stroke!= SvgStyle.Clr_Off);
      else
        return sty.fill != SvgStyle.Clr_Off || sty.stroke != SvgStyle.Clr_Off;
    }
    /// <summary>
    /// Loads both colours from the style and reports whether at least one of them is not
    /// SvgStyle.Clr_Off, so callers can skip invisible shapes.
    /// </summary>
    public bool SetColors(SvgStyle sty)
    {
      SetStrokeClr(sty.stroke);
      SetFillClr(sty.fill);
      return sty.fill!= SvgStyle.Clr_Off || sty.stroke!= SvgStyle.Clr_Off;
      
    }
    /// <summary>
    /// A width of -1 means keep the current stroke width; always returns true.
    /// </summary>
    public bool SetColors(Color stroke, Color fill, float width=-1)
    {
      SetStrokeClr(stroke);
      SetFillClr(fill);
      if (width != -1)
        strokewidth = width;
      return true;
    }


    /// <summary>
    /// Same as SetColors but takes palette indices resolved by GetColor.
    /// </summary>
    public bool SetColorsIndx(int stroke, int fill, float width = -1)
    {
      SetStrokeClr(stroke);
      SetFillClr(fill);
      if (width != -1)
        strokewidth = width;
      return true;
    }



    /// <summary>
    /// Converts an output-space length back to model units, e.g. VScale 2 turns 10 into 5, so that
    /// after Xform the length is again 10.
    /// </summary>
    public float Vermm(float val)
    {
      return val / VScale;
    }
    public float Hormm(float val)
    {
      return val / HScale;
    }


    /// <summary>
    /// Rebuilding the Font and FontInfo is skipped when face and size are unchanged, so calling
    /// this repeatedly with the same values costs nothing.
    /// </summary>
    public void SetFont(string fontface,float fontsize)
    {
      if (fontfaceC == fontface && fontsizeC==fontsize)
        return;

      // Pixel units make the measured sizes come out in the same units as the output coordinates.
      dummyFont = new Font(fontface, fontsize, GraphicsUnit.Pixel);
      finfo = new FontInfo(dummyG, dummyFont);

      fontfaceC = fontface;
      fontsizeC = fontsize;
    }
    public void MoveUp(float units)
    {
      // These move the document's own X/Y position, not the model origin used by Xform.
      Y -= units;
    }
    public void MoveRight(float units)
    {
      X += units;
    }
    public void SetOrigin(SvgUnit x,SvgUnit y)
    {
      this.X = x;
      this.Y = y;
    }
    /// <summary>
    /// Order matters: scales and origin are set first, then the font, then Activate makes this the
    /// renderer SvgCreat uses, and SvgCreat.addele is switched on.
    /// </summary>
    public void InitandActivate(float hscale,float vscale, float leftx,float topy,string fontface,float fontsize=3)
    {
      this.SetScales(hscale, vscale);
      LeftX = leftx;
      TopY = topy;
      this.SetFont(fontface, fontsize);
      this.Activate();
      SvgCreat.addele = true;
    }
    public void Activate()
    {
      // Registers this instance in the static SvgCreat.RI, so only one renderer is active at a
      // time.
      SvgCreat.RI = this;
    }

    public void SetStrokeClr(Color clr)
    {
      // A fully transparent colour, including default(Color), switches that paint off instead of
      // adding an invisible colour.
      if (clr.A==0)
        strokeclr = SvgPaintServer.None;
      else
        strokeclr = new SvgColourServer(clr);
    }
    public void SetFillClr(Color clr)
    {
      if (clr.A == 0)
        fillclr = SvgPaintServer.None;
      else
        fillclr = new SvgColourServer(clr);
    }

    /// <summary>
    /// Maps a palette index to an opaque colour. The index is masked to 0..255, and the table has
    /// 256 entries, so any int is in range, e.g. 258 reads entry 2.
    /// </summary>
    Color GetColor(int clrindx)
    {
      clrindx = clrindx & 0xff;
      int[] colors = {
      0xFF0000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0x000000, 0x808080, 0xC0C0C0,
      0xFF0000, 0xFF8080, 0xA60000, 0xA65353, 0x800000, 0x804040, 0x4D0000, 0x4D2626, 0x260000, 0x261313,
      0xFF4000, 0xFF9F80, 0xA62900, 0xA66853, 0x802000, 0x805040, 0x4D1300, 0x4D3026, 0x260A00, 0x261813,
      0xFF8000, 0xFFBF80, 0xA65300, 0xA67C53, 0x804000, 0x806040, 0x4D2600, 0x4D3926, 0x261300, 0x261D13,
      0xFFBF00, 0xFFDF80, 0xA67C00, 0xA69153, 0x806000, 0x807040, 0x4D3900, 0x4D4326, 0x261D00, 0x262113,
      0xFFFF00, 0xFFFF80, 0xA6A600, 0xA6A653, 0x808000, 0x808040, 0x4D4D00, 0x4D4D26, 0x262600, 0x262613,
      0xBFFF00, 0xDFFF80, 0x7CA600, 0x91A653, 0x608000, 0x708040, 0x394D00, 0x434D26, 0x1D2600, 0x212613,
      0x80FF00, 0xBFFF80, 0x53A600, 0x7CA653, 0x408000, 0x608040, 0x264D00, 0x394D26, 0x132600, 0x1D2613,
      0x40FF00, 0x9FFF80, 0x29A600, 0x68A653, 0x208000, 0x508040, 0x134D00, 0x304D26, 0x0A2600, 0x182613,
      0x00FF00, 0x80FF80, 0x00A600, 0x53A653, 0x008000, 0x408040, 0x004D00, 0x264D26, 0x002600, 0x132613,
      0x00FF40, 0x80FF9F, 0x00A629, 0x53A668, 0x008020, 0x408050, 0x004D13, 0x264D30, 0x00260A, 0x132618,
      0x00FF80, 0x80FFBF, 0x00A653, 0x53A67C, 0x008040, 0x408060, 0x004D26, 0x264D39, 0x002613, 0x13261D,
      0x00FFBF, 0x80FFDF, 0x00A67C, 0x53A691, 0x008060, 0x408070, 0x004D39, 0x264D43, 0x00261D, 0x132621,
      0x00FFFF, 0x80FFFF, 0x00A6A6, 0x53A6A6, 0x008080, 0x408080, 0x004D4D, 0x264D4D, 0x002626, 0x132626,
      0x00BFFF, 0x80DFFF, 0x007CA6, 0x5391A6, 0x006080, 0x407080, 0x00394D, 0x26434D, 0x001D26, 0x132126,
      0x0080FF, 0x80BFFF, 0x0053A6, 0x537CA6, 0x004080, 0x406080, 0x00264D, 0x26394D, 0x001326, 0x131D26,
      0x0040FF, 0x809FFF, 0x0029A6, 0x5368A6, 0x002080, 0x405080, 0x00134D, 0x26304D, 0x000A26, 0x131826,
      0x0000FF, 0x8080FF, 0x0000A6, 0x5353A6, 0x000080, 0x404080, 0x00004D, 0x26264D, 0x000026, 0x131326,
      0x4000FF, 0x9F80FF, 0x2900A6, 0x6853A6, 0x200080, 0x504080, 0x13004D, 0x30264D, 0x0A0026, 0x181326,
      0x8000FF, 0xBF80FF, 0x5300A6, 0x7C53A6, 0x400080, 0x604080, 0x26004D, 0x39264D, 0x130026, 0x1D1326,
      0xBF00FF, 0xDF80FF, 0x7C00A6, 0x9153A6, 0x600080, 0x704080, 0x39004D, 0x43264D, 0x1D0026, 0x211326,
      0xFF00FF, 0xFF80FF, 0xA600A6, 0xA653A6, 0x800080, 0x804080, 0x4D004D, 0x4D264D, 0x260026, 0x261326,
      0xFF00BF, 0xFF80DF, 0xA6007C, 0xA65391, 0x800060, 0x804070, 0x4D0039, 0x4D2643, 0x26001D, 0x261321,
      0xFF0080, 0xFF80BF, 0xA60053, 0xA6537C, 0x800040, 0x804060, 0x4D0026, 0x4D2639, 0x260013, 0x26131D,
      0xFF0040, 0xFF809F, 0xA60029, 0xA65368, 0x800020, 0x804050, 0x4D0013, 0x4D2630, 0x26000A, 0x261318,
      0x545454, 0x767676, 0x989898, 0xBBBBBB, 0xDDDDDD, 0xDDDDDD,
    };
      int indx = colors[clrindx];
      // Each entry packs red, green and blue into 24 bits; the three-argument FromArgb gives alpha
      // 255, so indexed colours never switch the paint off.
      return System.Drawing.Color.FromArgb(indx >> 16, (indx >> 8) & 0xff, indx & 0xff);
    }
    public void SetStrokeClr(int clrindx)
    {
      SetStrokeClr(GetColor(clrindx));
    }
    public void SetFillClr(int clrindx)
    {
      SetFillClr(GetColor(clrindx));
    }
    public SvgPaintServer GetFillClr()
    {
      return fillclr;
    }
    public SvgPaintServer GetStrokeClr()
    {
      return strokeclr;
    }


    public void SetStrokeWidth(float width)
    {
      strokewidth = width;
    }
    /// <summary>
    /// Maps a model point to output space in place and also returns it. With LeftX 0, TopY 100 and
    /// both scales 2, (3,4) becomes (6,92). Vector is a reference type here, so the Vector overload
    /// rewrites the caller's object as well.
    /// </summary>
    public PointF Xform(ref PointF ptorig)
    {
      ptorig.Y = TopY - ptorig.Y * VScale;
      ptorig.X = LeftX + ptorig.X * HScale;
      return ptorig;
    }
    public void PrintXform()
    {
      MessageBox.Show(
        String.Format(
        "TOPY {0} LEFTX {1} scales {2},{3}  XY {4},{5}  wi/he {6},{7} vibo {8},{9}",
        TopY, LeftX, HScale, VScale, X, Y, Width, Height,
        base.ViewBox.Width, base.ViewBox.Height));
    }
    public Vector Xform(ref Vector ptorig)
    {
      ptorig.Y = TopY - ptorig.Y * VScale;
      ptorig.X = LeftX + ptorig.X * HScale;
      return ptorig;
    }
    /// <summary>
    /// Inverse of Xform: (6,92) under the same settings gives back (3,4).
    /// </summary>
    private PointF XformBack(PointF ptrans)
    {
      float x = (ptrans.X - LeftX)/HScale;
      float y = (ptrans.Y - TopY) / -VScale;
      return new PointF(x, y);
    }
    private PointF XformBack(Vector ptrans)
    {
      float x = (ptrans.X - LeftX) / HScale;
      float y = (ptrans.Y - TopY) / -VScale;
      return new PointF(x, y);
    }
    /// <summary>
    /// Direction vectors get no offset or scale; only their Y is flipped to match the output axis.
    /// </summary>
    private Vector XformVec(ref Vector v)
    {
      v.Y = -v.Y;
      return v;
    }
    #region dim
    /// <summary>
    /// Start of the measured span and its dimension-line point, used by DimCont to chain the next
    /// dimension. DimMake updates them after each drawn dimension.
    /// </summary>
    private PointF Dim_lastDimPt;
    private PointF Dim_lastDimLinePt;
    /// <summary>
    /// Counters give the number of stacked rows away from each start coordinate: horizontal rows
    /// step down, right rows step right, left rows step left.
    /// </summary>
    int Dim_HorDims;
    float Dim_HorDim_ystart;
    int Dim_VerDimsR;
    float Dim_VerDimR_xstart;
    public int Dim_VerDimsL;
    public float Dim_VerDimL_xstart;

    /// <summary>
    /// Parallel lists pairing a dimension key with the X of its right-side dimension line. They are
    /// created by InitAll, so AddDimRow and the DimVerR methods need InitAll first.
    /// </summary>
    List<string> Dim_texts=null;
    List<float> Dim_xvals=null;
    public float FontSize() { return fontsizeC; }

    public void InitRX(float val)
    {
      Dim_VerDimR_xstart = val;
      Dim_VerDimsR = 0;
    }
    public void InitLX(float val)
    {
      Dim_VerDimL_xstart = val;
      Dim_VerDimsL = 0;
    }
    public void LDimBackOne() { Dim_VerDimsL--; }
    public void RDimAdded() { Dim_VerDimsR++; }
    public int RDims() { return Dim_VerDimsR; }
    public float RDimXstart() { return Dim_VerDimR_xstart; }

    public void AddDimRow(string tx, float xval)
    {
      Dim_texts.Add(tx);
      Dim_xvals.Add(xval);
    }
    /// <summary>
    /// Returns the X recorded for the first matching key, or 0 when the key is not found.
    /// </summary>
    public float FindDimRow(string tx)
    {
      int indx = 0;
      foreach (var item in Dim_texts)
      {
        if (item == tx)
          return Dim_xvals[indx];
        indx++;
      }
      return 0;
    }
    /// <summary>
    /// Resets all dimension bookkeeping: the key lists are emptied, horizontal rows start at y=0,
    /// right rows at x=D and left rows at x=0.
    /// </summary>
    public void InitAll(float D)
    {
      if (Dim_texts == null)
      {
         Dim_texts = new List<string>();
         Dim_xvals = new List<float>();
      }
      else
      {
        Dim_texts.Clear(); Dim_xvals.Clear(); 
      }
      InitHorY(0);
      InitRX(D);
      InitLX(0);
    }

    public void InitHorY(float val)
    {
      Dim_HorDim_ystart = val;
      Dim_HorDims = 0;
    }
    public void InitChain(PointF firstpt,PointF lastdimlinept)
    {
      Dim_lastDimPt = firstpt;
      Dim_lastDimLinePt = lastdimlinept;
    }
    public void SetDimStyle(float PerpLine=1.5f,float Tick45=1f,float TxtGap=0.9f, float Extent=1,Color tco=new Color(),Color lic=new Color(), Color lica = new Color())
    {
      ds.Set(PerpLine, Tick45, TxtGap, Extent,tco,lic,lica);
    }
    public void SetDimSizes(float PerpLine = 1.5f, float Tick45 = 1f, float TxtGap = 0.9f, float Extent = 1)
    {
      ds.SetSizes(PerpLine, Tick45, TxtGap, Extent);
    }
    public void SetDimStyleColors(Color textclr, Color lineclr, Color lineclralt)
    {
      ds.SetColors(textclr, lineclr, lineclralt);
    }
    /// <summary>
    /// With startdim the row counter advances first. The dimension line sits Dim_HorDims gaps below
    /// the start, e.g. start 0, gap 5, VScale 1 and two rows gives y=-10.
    /// </summary>
    public SvgText DimHor(float xleft, float xright, string txtin, float value,bool startdim=false)
    {
      if (startdim)
        Dim_HorDims++;
      float dimliney = Dim_HorDim_ystart - Vermm(Dim_dimgap) * Dim_HorDims;
      return DimMake(new PointF(xleft, dimliney), new PointF(xright, dimliney), new PointF(xright, dimliney), txtin, value);
     }
    public SvgText DimHor(float ydimline,float xleft, float xright, string txtin, float value)
    {
      return DimMake(new PointF(xleft, ydimline), new PointF(xright, ydimline), new PointF(xright, ydimline), txtin, value);
    }
    /// <summary>
    /// Measures from the end of the previous dimension to nextpt on the previous dimension line, so
    /// successive calls build a chain; the returned text is not passed on.
    /// </summary>
    public void DimCont(PointF nextpt, string txt, float value, float offsi = 0, eDimMode dimo = eDimMode.NormalMidTxt)
    {
      var tx = DimMake(Dim_lastDimPt, nextpt, Dim_lastDimLinePt, txt, value, offsi, dimo);
    }
    public void DimMakeVer(PointF kp1, PointF kp2, PointF dimlinept, string txtin, float offsi = 0, eDimMode dimo = eDimMode.NormalMidTxt)
    {
      // The measured value is the straight distance, and the points are ordered so the first has
      // the smaller Y, which keeps the label direction the same whichever order the caller gives.
      var dmv=PointFext.distanceTo(kp1, kp2);
      if (kp1.Y > kp2.Y)
        DimMake(kp2, kp1, dimlinept, txtin, dmv, offsi, dimo);
      else 
        DimMake(kp1,kp2,  dimlinept, txtin, dmv,  offsi, dimo);
    }
    /// <summary>
    /// The dimension line X is the right start plus one gap per row, plus addcolR extra columns,
    /// e.g. start 100, gap 5, HScale 1, one row and addcolR 1 gives 110. The X is recorded under
    /// DimIDs for FindDimRow.
    /// </summary>
    public SvgText DimVerR(string DimIDs,float ybottom,float ytop, string txtin, float value, bool startdim = false,int addcolR=0,eDimMode dimo = eDimMode.NormalMidTxt)
    {
      if (!Dim_enabled)
        return null;
      if (startdim)
      {
        Dim_VerDimsR++;
      }
      float dimlinex = Dim_VerDimR_xstart + Hormm(Dim_dimgap) * (Dim_VerDimsR + addcolR);
      AddDimRow(DimIDs, dimlinex);
      return DimMake(new PointF(dimlinex, ybottom), new PointF(dimlinex, ytop), new PointF(dimlinex, ytop), txtin, value,0,dimo);
    }
    /// <summary>
    /// Same as the keyed overload, but the X is recorded under the label text and the default
    /// dimension mode is used.
    /// </summary>
    public SvgText DimVerR(float ybottom, float ytop, string txtin, float value, bool startdim = false, int addcolR = 0)
    {
      if (!Dim_enabled)
        return null;
      if (startdim)
      {
        Dim_VerDimsR++;
      }
      float dimlinex = Dim_VerDimR_xstart + Hormm(Dim_dimgap) * (Dim_VerDimsR + addcolR);
      AddDimRow(txtin, dimlinex);
      return DimMake(new PointF(dimlinex, ybottom), new PointF(dimlinex, ytop), new PointF(dimlinex, ytop), txtin, value);
    }
    public void DimVerL(float ybottom,float ytop, string txtin, float value, bool startdim = false)
    {
      if (!Dim_enabled)
        return;
      if (startdim)
      {
        Dim_VerDimsL++;
      }
      float w = HScale;
      // Left rows step to smaller X from the left start by one gap per row.
      float dimlinex = Dim_VerDimL_xstart - Hormm(Dim_dimgap) * Dim_VerDimsL;
      DimMake(new PointF(dimlinex, ybottom), new PointF(dimlinex, ytop), new PointF(dimlinex, ytop), txtin, value);
    }
    public void DimVerL(string DimIDs, float ybottom, float ytop, string txtin, float value, bool startdim = false, eDimMode dimo = eDimMode.NormalMidTxt)
    {
      if (!Dim_enabled)
        return;
      if (startdim)
      {
        Dim_VerDimsL++;
      }
      float w = HScale;
      float dimlinex = Dim_VerDimL_xstart - Hormm(Dim_dimgap) * Dim_VerDimsL;
      DimMake(new PointF(dimlinex, ybottom), new PointF(dimlinex, ytop), new PointF(dimlinex, ytop), txtin, value,0,dimo);
    }
    /// <summary>
    /// Works out where the label goes, then hands off to the overload that draws. The label sits at
    /// the middle of the two measured points projected onto the dimension line through dimlinept,
    /// shifted by offsi, or at one end for the Ri/Le modes, then pushed off the line by DimTxtGap.
    /// </summary>
    public SvgText DimMake(PointF kp1, PointF kp2, PointF dimlinept, string txtin, float value, float offsi = 0, eDimMode dimo = eDimMode.NormalMidTxt)
    {
      float scalevert = 1f / VScale;
      float scalehor = 1f / HScale;
      Vector dimperp = PointFext.minus(kp2, kp1).normal();
      float angl = dimperp.angle();
      // The run is treated as the hor case when its direction angle truncates to 90 degrees; that
      // case uses the vertical scale for the extension length, otherwise the horizontal one.
      bool hor = ((int)angH.Deg(angl) == 90);
      float dimAxisExtent = hor ? scalevert : scalehor;
      dimperp *= dimAxisExtent * ds.DimExt;
      Vector dimlineperp = dimperp.perpVector().normal();
      Vector dimlineoffs = dimperp.perpVector().normal() * offsi;
      XLine linepara = new XLine(dimlinept, dimperp);
      XLine lineperp1 = new XLine(kp1, dimlineperp);
      XLine lineperp2 = new XLine(kp2, dimlineperp);
      // Intersecting the dimension line with perpendiculars through kp1 and kp2 projects both
      // measured points onto it.
      Vector ddpt1 = linepara.inters(lineperp1);
      Vector ddpt2 = linepara.inters(lineperp2);
      Vector textpt = ddpt1.avgPt(ddpt2) + dimlineoffs;
      if (dimo == eDimMode.NormalRiTxt)
        textpt = ddpt2;
      else if (dimo == eDimMode.NormalLeTxt)
        textpt = ddpt1;
      Vector textoffs = dimlineperp * ds.DimTxtGap;
      return DimMake(kp1, kp2, dimlinept, (textpt + textoffs).toPF(), txtin, value, offsi, dimo, ds.DimTxtGap);
    }
    /// <summary>
    /// Draws one dimension. The measured points are projected onto the dimension line, the line is
    /// extended past them by DimExt, and ticks and the label are drawn. The current style is saved
    /// and restored around the drawing.
    /// </summary>
    public SvgText DimMake(PointF kp1, PointF kp2, PointF dimlinept, PointF textmidpt, string txtin, float value, float offsi = 0, eDimMode dimo = eDimMode.NormalMidTxt, float textgap = 0)
    {
      SvgText tx = null;
      // A zero value draws nothing, returns null and leaves the chain point unchanged.
      if (value == 0)
        return tx; // no dims, no value => no dim
      float scalevert = 1f / VScale;
      float scalehor = 1f / HScale;
      float dimAxisExtent, perptextHor;
      // The DimParam/DimValue globals must have been set; when they are still -1 a message is
      // shown but drawing carries on.
      if (SvgCreat.DimParam == -1 || SvgCreat.DimValue == -1)
        MessageBox.Show("Call InitParams first Dimparams and Dimvalue != -1");

      // DimValue 0 hides numbers by replacing the value with the DimNoNe marker; DimParam 0 hides
      // names, showing "...." only when the value is also hidden.
      if (SvgCreat.DimValue == 0)
        value = SvgCreat.DimNoNe;
      if (SvgCreat.DimParam == 0)
      // no dim + any text => no dim
      {
        if (value == SvgCreat.DimNoNe)
          txtin = "....";
        else
          txtin = null;
      }

      Vector dimperp = PointFext.minus(kp2, kp1).normal();
      float angl = dimperp.angle();
      int deg = (int)angH.Deg(angl);
      bool hor = (deg == 90);
      if (hor) { dimAxisExtent = scalevert; perptextHor = scalehor; }
      else { dimAxisExtent = scalehor; perptextHor = scalevert; }
      dimperp *= dimAxisExtent * ds.DimExt;
      // Label choice, in the order below: default "name=value" (e.g. "L=250"), name only for eBar
      // or a hidden value, value only when there is no name, and an empty label (no text element)
      // when both are hidden.
      string txt = string.Format(SvgCreat.GetCinfo(), "{0}={1}", txtin, value);
      if (dimo == eDimMode.eBar)
        txt = txtin;

      if (value == SvgCreat.DimNoNe)
        txt = txtin;
      if (txtin == null)
        txt = string.Format(SvgCreat.GetCinfo(), "{0}", value);

      if (value == SvgCreat.DimNoNe &&
        txtin == null)
        txt = "";


      Vector dimlineperp1 = dimperp.perpVector().normal() * perptextHor * ds.Dimtickperp;
      Vector dimlineperp2 = dimperp.perpVector().normal() * offsi;
      Vector dimlinedir45 = dimperp.normal().rotateBy(-Math.PI / 4) * ds.Dimtick45;

      XLine linepara = new XLine(dimlinept, dimperp);
      XLine lineperp1 = new XLine(kp1, dimlineperp1);
      XLine lineperp2 = new XLine(kp2, dimlineperp1);
      Vector ddpt1 = linepara.inters(lineperp1);
      Vector ddpt2 = linepara.inters(lineperp2);
      // offsi shifts both projected ends sideways off the measured points.
      ddpt1 = ddpt1 + dimlineperp2;
      ddpt2 = ddpt2 + dimlineperp2;
      MarkProps();
      SetStrokeClr(ds.DimLineClr);
      // The mode enum is compared by order: modes below LeftPart get an extended dimension line,
      // modes below BladeAndMidRed also get end ticks, and the rest draw one thicker line in the
      // alternate colour.
      if (dimo < eDimMode.LeftPart)
      {
        SetStrokeWidth(0.2f);
        Line(ddpt1 - dimperp, ddpt2 + dimperp, true);
       
        if (dimo < eDimMode.BladeAndMidRed)
        {
          Line(ddpt1 - dimlineperp1, ddpt1 + dimlineperp1, true);
          Line(ddpt2 - dimlineperp1, ddpt2 + dimlineperp1, true);
          SetStrokeWidth(0.6f);
          bool noxf = true;
          // With unequal scales the 45-degree ticks are drawn on ends already mapped to output
          // space, so they stay at 45 degrees on the page. With equal scales the tick is divided
          // by the scale and turned a quarter turn, then drawn through Xform.
          if (!(HScale == VScale))
          {
            SvgCreat.Xform(ref ddpt1);
            SvgCreat.Xform(ref ddpt2);
            noxf = false;
          }
          else
          {
            dimlinedir45 *= -1.0 / HScale;
            dimlinedir45=dimlinedir45.perpVector();
          }
          Line(ddpt1 - dimlinedir45, ddpt1 + dimlinedir45, noxf);
          Line(ddpt2 - dimlinedir45, ddpt2 + dimlinedir45, noxf);
        }
      }
      else
      {
        SetStrokeClr(ds.DimLineClrAlt);
        SetStrokeWidth(0.8f);
        Line(ddpt1, ddpt2, true);
      }
      if (txt != "")
        tx = Text(txt, textmidpt, eHorAlign.Mid, eVerAlign.Bottom, -angH.Deg(angl), textgap, 1, false);
      if (tx != null)
        SvgCreat.SetFill(tx, ds.DimTextClr);
      RestoreProps();
      // The chain is advanced only here, so DimCont continues from kp2 on the same dimension line.
      Dim_lastDimPt = kp2;
      Dim_lastDimLinePt = dimlinept;
      return tx;
    }
    /// <summary>
    /// Draws three horizontal and three vertical 30-unit lines at 10-unit spacing from cen. The
    /// lengths are given in output units, so the grid keeps its size on the page at any scale.
    /// </summary>
    public void DrawGrid(PointF cen)
    {
      Line(cen, PointFext.addX(cen, Hormm(30)), true);
      Line(PointFext.addY(cen, Vermm(-10)), PointFext.addXY(cen, Hormm(30), Vermm(-10)), true);
      Line(PointFext.addY(cen, Vermm(-20)), PointFext.addXY(cen, Hormm(30), Vermm(-20)), true);
      Line(cen, PointFext.addY(cen, Vermm(-30)), true);
      Line(PointFext.addX(cen, Hormm(10)), PointFext.addXY(cen, Hormm(10), Vermm(-30)), true);
      Line(PointFext.addX(cen, Hormm(20)), PointFext.addXY(cen, Hormm(20), Vermm(-30)), true);
    }
    #endregion
    /// <summary>
    /// Saves into the static slot, so a MarkProps made before calling DimMake is overwritten by
    /// DimMake's own save.
    /// </summary>
    public void MarkProps()
    {
      SvgRenderRect.strokewidth_save = strokewidth;
      SvgRenderRect.strokeclr_save = strokeclr;
      SvgRenderRect.fillclr_save = fillclr;
    }
    public void RestoreProps()
    {
      strokewidth = SvgRenderRect.strokewidth_save;
      strokeclr = SvgRenderRect.strokeclr_save;
      fillclr = SvgRenderRect.fillclr_save;
    }
    /// <summary>
    /// setprops copies the current stroke, fill and width onto the element before it is attached.
    /// </summary>
    public SvgElement Add(SvgElement ele, bool setprops = false)
    {
      if (setprops)
      {
        ele.Stroke = strokeclr;
        ele.Fill = fillclr;
        ele.StrokeWidth = strokewidth;
      }
      if (AddToChilds)
        this.Children.Add(ele);
      return ele;
    }
    public bool SetProps(SvgStyle sty)
    {
      SetStrokeClr(sty.stroke);
      SetFillClr(sty.fill);
      return sty.fill != SvgStyle.Clr_Off || sty.stroke != SvgStyle.Clr_Off;
    }
    public SvgElement Applyprops(SvgElement ele)
    {
      ele.Stroke = strokeclr;
      ele.Fill = fillclr;
      ele.StrokeWidth = strokewidth;
      return ele;
    }
    /// <summary>
    /// Draws from startPt to startPt plus one unit of direction. The Xform calls after building
    /// only feed the second log line, since the line is already built.
    /// </summary>
    public SvgLine Line(XLine li)
    {
      Vector p1 = li.startPt;
      Vector p2 = li.startPt + li.direction * 1f;
      SvgLine f = Line(p1, p2);
      LOGGER.Log("ORIGI p1 {0}, {1}  p2 {2}, {3}", p1.X, p1.Y, p2.X, p2.Y);
      Xform(ref p1);
      Xform(ref p2);
      LOGGER.Log("Xformed p1 {0}, {1}  p2 {2}, {3}", p1.X, p1.Y, p2.X, p2.Y);
      return f;
    }
    /// <summary>
    /// The corners are taken as output coordinates (no Xform), and the four edges are axis-aligned
    /// from two opposite corners.
    /// </summary>
    public void Box(Vector pt1, Vector pt3)
    {
      Vector p2 = new Vector(pt3.X, pt1.Y);
      Vector p4 = new Vector(pt1.X, pt3.Y);
      Line(pt1, p2, false);
      Line(p2, pt3, false);
      Line(pt3, p4, false);
      Line(p4, pt1, false);
    }
    /// <summary>
    /// Approximates an unbounded line by drawing 1000 direction lengths either side of the start
    /// point.
    /// </summary>
    public SvgLine MkXLine(Line lin,bool xform=true)
    {
      Vector dir = (lin.endPt - lin.startPt) * 1000; 
      return Line(lin.startPt - dir, lin.startPt + dir, xform);
    }
    public SvgLine MkXLine(Vector startPt, Vector directionin)
    {
      Vector dir = directionin * 1000;
      return Line(startPt - dir, startPt + dir,true);
    }
    public SvgLine MkXLine(XLine lin)
    {
      Vector dir = lin.direction * 1000;
      return Line(lin.startPt - dir, lin.startPt + dir,true);
    }
    public SvgLine Line(double spX, double spY, double epX, double epY, bool xform = true)
    {
      PointF sp = new PointF((float)spX, (float)spY);
      PointF ep = new PointF((float)epX, (float)epY);
      return Line(sp, ep, xform);
    }
    /// <summary>
    /// Core segment method: the ends are optionally mapped through Xform, and the segment gets the
    /// current stroke and width. No fill is set.
    /// </summary>
    public SvgLine Line(PointF sp, PointF ep, bool xform = true)
    {
      SvgLine line = new SvgLine();
      if (xform)
      {
        Xform(ref sp);
        Xform(ref ep);
      }
      line.StartX = sp.X;
      line.StartY = sp.Y;
      line.EndX = ep.X;
      line.EndY = ep.Y;
      line.Stroke = strokeclr;
      line.StrokeWidth = strokewidth;
      LOGGER.Log("color {0}",line.Stroke.ToString());
      if (AddToChilds)
        this.Children.Add(line);
      return line;
    }
    public SvgLine Line(Vector sp, Vector ep, bool xform = true)
    {
      return Line(sp.toPF(), ep.toPF(), xform);
    }
    public SvgLine HorLine(float startx, float starty, float dx)
    {
      PointF sp = new PointF(startx, starty);
      PointF ep = new PointF(startx + dx, starty);
      return Line(sp, ep, true);
    }
    /// <summary>
    /// Spans model X from -1000 to 1000 at the given Y and is always transformed.
    /// </summary>
    public SvgLine HorXLine(float y)
    {
      PointF sp = new PointF(-1000, y);
      PointF ep = new PointF(1000, y);
      LOGGER.Log("HorXline y {0} VScale {1} topY {2}", y, VScale, TopY);
      return Line(sp, ep);
    }

    /// <summary>
    /// Builds a long segment from the line (1000 spans either side) and sends it to CrXLine, which
    /// stretches it again.
    /// </summary>
    public SvgLine CrXLine(Line lin,bool xform=true)
    {
      Vector dir = lin.startPt;
      Vector dir1 = lin.endPt;
      Vector dir2 = (dir1 - dir) * 1000;
      return CrXLine(dir - dir2, dir1 + dir2, xform);
    }
    public SvgLine CrXLine(XLine xlin, bool xform = true)
    {
      Vector dir = xlin.startPt;
      Vector dir2 = xlin.direction * 1000;
      return CrXLine(dir - dir2, dir + dir2, xform);
    }

    public SvgLine CrXLine(Vector sp, Vector ep, bool xform = true)
    {
      return CrXLine(sp.toPF(), ep.toPF(), xform);
    }
    /// <summary>
    /// After the optional transform, each end is pushed out by the whole segment vector, so the
    /// drawn line is three times as long: (0,0) to (1,0) becomes (-1,0) to (2,0).
    /// </summary>
    public SvgLine CrXLine(PointF sp, PointF ep, bool xform = true)
    {
      SvgLine line = new SvgLine();
      if (xform)
      {
        Xform(ref sp);
        Xform(ref ep);
      }
      Vector vec = PointFext.minus(ep, sp);
      line.StartX = sp.X - vec.X;
      line.StartY = sp.Y - vec.Y;
      line.EndX = ep.X + vec.X;
      line.EndY = ep.Y + vec.Y;
      line.Stroke = strokeclr;
      line.StrokeWidth = strokewidth;

      if (AddToChilds)
        this.Children.Add(line);
      return line;
    }
    /// <summary>
    /// The triangle is closed and styled with the current stroke, fill and width through Add.
    /// </summary>
    public SvgPath Triang(PointF pt1, PointF pt2,PointF pt3)
    {
      SvgPath path = new SvgPath();   
      SvgCreat.Start(path, pt1);
      SvgCreat.AddPoint(path, pt2);
      SvgCreat.AddPoint(path, pt3);
      GEOM.PathBuilder.Close(path);
      Add(path, true);
      return path;
    }
    /// <summary>
    /// Applies the current colours, but the stroke width always ends up 0.04 whatever the current
    /// width is.
    /// </summary>
    public SvgPath Path(SvgPath pth)
    {
      pth.Stroke = strokeclr;
      pth.StrokeWidth = strokewidth;
      pth.Fill = fillclr;
      pth.StrokeWidth = 0.04f;
      if (AddToChilds)
        this.Children.Add(pth);
      return pth;

    }
    /// <summary>
    /// Maps three or four vertices through Xform and adds them without a close segment; the Vector
    /// arguments themselves are rewritten to output space.
    /// </summary>
    public SvgPath NewPath(Vector p1, Vector p2, Vector p3, Vector p4 = null)
    {
      SvgPath path = new SvgPath();
      Xform(ref p1);
      Xform(ref p2);
      Xform(ref p3);
      PathBuilder.Start(path, p1);
      PathBuilder.AddVertex(path, p2);
      PathBuilder.AddVertex(path, p3);
      if (p4 != null)
      {
        Xform(ref p4);
        PathBuilder.AddVertex(path, p4);
      }
      Add(path, true);
      return path;
    }
    /// <summary>
    /// Builds the rectangle from four unbounded lines centred on x_cord_axis, with its bottom edge
    /// at y_bottom_cord, and lets Path intersect them into corners.
    /// </summary>
    public SvgPath VerRect(float x_cord_axis, float y_bottom_cord, float width, float height)
    {
      XLine leftline = XLine.Vertical(x_cord_axis - width * 0.5f);
      XLine rightline = XLine.Vertical(x_cord_axis + width * 0.5f);
      XLine downline = XLine.Horizontal(y_bottom_cord );
      XLine topline = XLine.Horizontal(y_bottom_cord+height );
      return Path(topline, downline, leftline, rightline);
    }
    public SvgPath HorRect(float x_cord_left, float y_axis_cord, float width, float height)
    {
      XLine leftline = XLine.Vertical(x_cord_left);
      XLine rightline = XLine.Vertical(x_cord_left + width);
      XLine downline = XLine.Horizontal(y_axis_cord - height*0.5f );
      XLine topline = XLine.Horizontal(y_axis_cord + height * 0.5f);
      return Path(topline, downline, leftline, rightline);
    }
    /// <summary>
    /// Corners in order top-left, top-right, bottom-right, bottom-left, drawn with straight sides
    /// and closed.
    /// </summary>
    public SvgPath Path(XLine top, XLine bottom, XLine left, XLine right)
    {
      return Path(top.inters(left), top.inters(right), bottom.inters(right), bottom.inters(left), 0);
    }
    public SvgPath Path(Vector sp, Vector p2, Vector p3, Vector p4, int warc)
    {
      return Path(sp.toPF(), p2.toPF(), p3.toPF(), p4.toPF(), warc);
    }

    public SvgPath Path(PointF cen,float width,float height,int warc)
    {
      // Corners from top-left clockwise in model coordinates, with Y increasing upwards.
      PointF pt1= PointFext.addXY(cen, -width / 2, height / 2);
      PointF pt2 = PointFext.addXY(cen, width / 2, height / 2);
      PointF pt3 = PointFext.addXY(cen, width / 2, -height / 2);
      PointF pt4 = PointFext.addXY(cen, -width / 2, -height / 2);
      return Path(pt1,pt2,pt3,pt4,warc);
    }
    /// <summary>
    /// Builds a closed four-point path but neither styles nor adds it; the caller must do both.
    /// </summary>
    public SvgPath MakeRect(PointF p1, PointF p2, PointF p3, PointF p4)
    {
      SvgPath path = new SvgPath();
      SvgCreat.Start(path, p1);
      SvgCreat.AddPoint(path, p2);
      SvgCreat.AddPoint(path, p3);
      SvgCreat.AddPoint(path, p4);
      GEOM.PathBuilder.Close(path);
      return path;
    }

    /// <summary>
    /// Draws a four-corner outline. warc&gt;0 replaces the side from p2 to p3 with a half circle
    /// whose radius is half that distance. warc==2 also replaces the closing side p4 to sp with a
    /// half circle of the same radius, e.g. p2 (10,0) and p3 (10,4) give radius 2.
    /// </summary>
    public SvgPath Path(PointF sp, PointF p2, PointF p3, PointF p4, int warc, bool xform = true)
    {
      if (xform)
      {
        Xform(ref sp);
        Xform(ref p2);
        Xform(ref p3);
        Xform(ref p4);
      }
      SvgPath path = new SvgPath();

      if (path.PathData == null)
        path.PathData = new SvgPathSegmentList();

      SvgMoveToSegment ms1 = new SvgMoveToSegment(sp);
      path.PathData.Add(ms1);

      SvgLineSegment ls1 = new SvgLineSegment(sp, p2);
      path.PathData.Add(ls1);

      // The radius is measured after the optional transform, so it is an output-space length.
      float width = PointFext.distanceTo(p3, p2) / 2;
      if (warc > 0)
      {
        SvgArcSegment as1 = new SvgArcSegment(p2, width, width, (float)Math.PI, SvgArcSize.Small, SvgArcSweep.Positive, p3);
        path.PathData.Add(as1);
      }
      else
        path.PathData.Add(new SvgLineSegment(p2, p3));
      SvgLineSegment ls2 = new SvgLineSegment(p3, p4);
      path.PathData.Add(ls2);
      if (warc == 2)
      {
        SvgArcSegment as2 = new SvgArcSegment(p4, width, width, (float)Math.PI, SvgArcSize.Small, SvgArcSweep.Positive, sp);
        path.PathData.Add(as2);
      }
      else
        path.PathData.Add(new SvgClosePathSegment());

      Add(path, true);
      return path;
    }


    /// <summary>
    /// Measures content without drawing: the width is scaled by sizemul, and the scaled font size
    /// and font descent are returned through the refs. With no font the result is zero size.
    /// </summary>
    public SizeF TxtInfo(string content, float sizemul, ref float fontsiz, ref float descentpixels)
    {
      SizeF worksize = new SizeF(0, 0);
      if (dummyFont == null)
      {
        MessageBox.Show("dummyfont is null!");
        return worksize;
      }
      worksize = dummyG.MeasureString(content, dummyFont, 1000, StringFormat.GenericTypographic);
      worksize.Width *= sizemul;
      fontsiz = dummyFont.Size * sizemul;
      descentpixels = finfo.DescentPixels;
      float descentPixelsCurrentscale = (fontsiz - descentpixels) * sizemul;
      return worksize;
    }
    /// <summary>
    /// Places a text element at a model point. The measured width and the font size minus the
    /// descent give alignment offsets, and an optional rotation, box and black fill are added. As a
    /// side effect the current stroke width becomes 0.01.
    /// </summary>
    public SvgText Text(string content, PointF pt, eHorAlign horalign = eHorAlign.Left, eVerAlign veralign = eVerAlign.Bottom, float rotation_deg = 0, float vergap = 0, float sizemul = 1, bool needbox = false)
    {
      if (dummyFont == null)
      {
        MessageBox.Show("dummyfont is null!");
        return new SvgText();
      }
      // GenericTypographic measures without extra padding, and the 1000 limit caps the layout
      // width in pixels.
      var worksize = dummyG.MeasureString(content, dummyFont, 1000, StringFormat.GenericTypographic);
      worksize.Width *= sizemul;
      float descentPixelsCurrentscale = (dummyFont.Size - finfo.DescentPixels) * sizemul;
      


      SetStrokeWidth(0.01f);
      SvgText txt = new SvgText();
      txt.FontFamily = dummyFont.FontFamily.GetName(0);
      txt.FontSize = dummyFont.Size * sizemul;

      Xform(ref pt);

      txt.Text = content;
      var p1 = new Vector(pt.X, pt.Y);
      Vector p2 = new Vector(0, -vergap);
      // Horizontal alignment moves the anchor left by half or the whole measured width, e.g. width
      // 40 with Mid moves it 20 left. Vertical Cen/Top moves it down by half or all of the font
      // size minus descent, and vergap lifts it up.
      if (horalign == eHorAlign.Mid)
        p2.X -= worksize.Width / 2;
      else if (horalign == eHorAlign.Right)
        p2.X -= worksize.Width;
      if (veralign == eVerAlign.Cen)
        p2.Y += descentPixelsCurrentscale / 2;
      else if (veralign == eVerAlign.Top)
        p2.Y += descentPixelsCurrentscale;

      txt.X = new SvgUnitCollection { new SvgUnit(p1.X + p2.X) };
      txt.Y = new SvgUnitCollection { new SvgUnit(p1.Y + p2.Y ) };
      if (rotation_deg != 0)
      {
        // The rotation pivots on the unshifted anchor, so the alignment offset turns with the
        // text; the rotated start point is kept in INSX/INSY attributes.
        var rot = new SvgRotate(rotation_deg, (float)p1.X, (float)p1.Y);
        if (txt.Transforms == null)
          txt.Transforms = new SvgTransformCollection();

        txt.Transforms.Add(rot);
        p2 = p2.rotateBy(angH.Rad(rotation_deg));
        txt.CustomAttributes.Add("INSX", (p1 + p2).X.ToString());
        txt.CustomAttributes.Add("INSY", (p1 + p2).Y.ToString());
        p1 = p1 + p2;
      }
      if (needbox)
      {
        // The box is drawn before the text is added, so the text is painted on top of it.
        TextBox(txt);
      }
      txt.Stroke = SvgPaintServer.None;
      txt.Fill = (SvgPaintServer)new SvgColourServer(System.Drawing.Color.Black);

      if (AddToChilds)
        Children.Add(txt);
      return txt;
    }
    /// <summary>
    /// Draws a rectangle around an existing text element in output space. The text size is measured
    /// again, scaled by the font-size ratio and the element's own scale, and a 3-unit border is
    /// added on every side, turned to the text's rotation.
    /// </summary>
    public SvgPath TextBox(SvgText tx)
    {
      string str = tx.Text;
      if (dummyFont == null)
      {
        MessageBox.Show("dummyfont is null!");
        return null;
      }
      if (tx.Transforms == null)
        tx.Transforms = new SvgTransformCollection();
      float rotation_deg = PathBuilder.Rotation(tx);
      float scalefact = PathBuilder.ScaleFact(tx);
      float sizemul = tx.FontSize.Value / dummyFont.Size*scalefact;
      var worksize = dummyG.MeasureString(str, dummyFont, 1000, StringFormat.GenericTypographic);
      worksize.Width *= sizemul;
      float descentPixelsCurrentscale = (dummyFont.Size - finfo.DescentPixels) * sizemul;
      Vector shift = new Vector(tx.X[0], tx.Y[0]);
      string xform = string.Format("textbase {0} {1} {2} xforms {3} rotation {4} txt {5} sizemul {6}",
        shift.X, shift.Y,tx.Text,tx.Transforms.Count,rotation_deg,str,sizemul);
      Vector p1 = shift;
      // Transforms are applied last-to-first, the order SVG uses for a transform list, to find
      // where the text base point ends up on the page.
      for (int i = tx.Transforms.Count-1; i >=0; i--)
      {
        var xform1 = tx.Transforms[i];
        p1=PathBuilder.GetTransformed(p1, xform1);
      }

      Vector transrot = new Vector(1, 0);
      transrot = transrot.rotateBy(angH.Rad(rotation_deg));

      Vector transrotperp = transrot.rotateBy(-Math.PI * 0.5);

      float border = 3;
      float wid = worksize.Width + border+border;
      float hei = descentPixelsCurrentscale+ border + border;
      PointF pp1 = PointFext.add(PointFext.add(p1.toPF(), transrot*-border), transrotperp* -border);
      PointF pp2 = PointFext.add(pp1, transrot * wid);
      PointF pp3 = PointFext.add(pp2, transrotperp * hei);
        PointF pp4 = PointFext.add(pp1, transrotperp*hei );
        // The corners are already in output space, so they are not transformed again.
        return Path(pp1, pp2, pp3, pp4, 0,false);
    }

    /// <summary>
    /// Like Text, but when rotated the rotated offset is folded into X/Y and the rotation pivots on
    /// that final point. The stroke is left unset.
    /// </summary>
    public SvgText TextV2(string content,PointF pt,eHorAlign horalign =eHorAlign.Left,eVerAlign veralign=eVerAlign.Bottom,float rotation_deg=0,float vergap=0,float sizemul=1,bool needbox=false)
    {
      if (dummyFont == null)
      {
        MessageBox.Show("dummyfont is null!");
        return new SvgText();
      }
      var worksize= dummyG.MeasureString(content,dummyFont, 1000, StringFormat.GenericTypographic);
      worksize.Width *= sizemul;
      float descentPixelsCurrentscale = (dummyFont.Size - finfo.DescentPixels) * sizemul;


      
      SetStrokeWidth(0.01f);
      SvgText txt = new SvgText();
      txt.FontFamily = dummyFont.FontFamily.GetName(0);
      txt.FontSize = dummyFont.Size * sizemul;
      Xform(ref pt);

      txt.Text = content;
      var p1 = new Vector(pt.X, pt.Y);
      Vector p2 = new Vector(0, -vergap);
      if (horalign == eHorAlign.Mid)
      {
        p2.X -= worksize.Width / 2;
      }
      else if (horalign == eHorAlign.Right)
      {
        p2.X -= worksize.Width;
      }
      if (veralign == eVerAlign.Cen)
      {
        p2.Y += descentPixelsCurrentscale / 2;
      }
      else if (veralign == eVerAlign.Top)
      {
        p2.Y += descentPixelsCurrentscale;
      }
      txt.X = new SvgUnitCollection { new SvgUnit(p1.X + p2.X  ) };
      txt.Y = new SvgUnitCollection { new SvgUnit(p1.Y + p2.Y  ) };
      if (rotation_deg != 0)
      {
        p2 = p2.rotateBy(angH.Rad(rotation_deg));
        p1 = p1 + p2;
        txt.X = new SvgUnitCollection { new SvgUnit(p1.X  ) };
        txt.Y = new SvgUnitCollection { new SvgUnit(p1.Y  ) };
        var rot = new SvgRotate(rotation_deg, (float)p1.X, (float)p1.Y);
        if (txt.Transforms == null)
          txt.Transforms = new SvgTransformCollection();
        
        txt.Transforms.Add(rot);
      }
      if (needbox)
      {
        TextBox(txt);
      }
      txt.Fill = (SvgPaintServer)new SvgColourServer(System.Drawing.Color.Black);

      if (AddToChilds)
        Children.Add(txt);
      return txt;
    }
    /// <summary>
    /// Places a label directly at output coordinates without Xform. horalign 1 is centred and 2 is
    /// right; veralign 1 is centred and 2 is top. The offsets come from the font at its unscaled
    /// size, while the drawn size is multiplied by sizemul.
    /// </summary>
    public SvgText Labelit(string content, PointF pt, int horalign=0, int veralign=0,float sizemul=0.1f)
    {
      if (dummyFont == null)
      {
        MessageBox.Show("dummyfont is null!");
        return new SvgText();
      }
      var worksize = dummyG.MeasureString(content, dummyFont, 1000, StringFormat.GenericTypographic);
      float descentPixelsCurrentscale = (dummyFont.Size - finfo.DescentPixels);



      SetStrokeWidth(0.01f);
      SvgText txt = new SvgText();
      txt.FontFamily = dummyFont.FontFamily.GetName(0);
      txt.FontSize = dummyFont.Size * sizemul;

      txt.Text = content;
      var p1 = new Vector(pt.X , pt.Y );
      Vector p2 = new Vector(0, 0);
      if (horalign == 1)
      {
        p2.X -= worksize.Width / 2;
      }
      else if (horalign == 2)
      {
        p2.X -= worksize.Width;
      }
      if (veralign == 1)
      {
        p2.Y += descentPixelsCurrentscale / 2;
      }
      else if (veralign == 2)
      {
        p2.Y += descentPixelsCurrentscale;
      }

      p1 = p1 + p2;
      txt.X = new SvgUnitCollection { new SvgUnit(p1.X) };
      txt.Y = new SvgUnitCollection { new SvgUnit(p1.Y) };


      if (AddToChilds)
        Children.Add(txt);
      return txt;
    }

    public SvgCircle FilledCir(PointF cen,float radius=1, bool xform = true,Color clr = new Color())
    {
      return FilledCir(cen.toV(), radius, xform,clr);
    }
    public SvgCircle Cir(PointF cen, float radius)
    {
      return Cir(cen.toV(), radius);
    }
    /// <summary>
    /// Always transformed; the radius is scaled only by HScale, so with unequal scales it matches
    /// the horizontal axis.
    /// </summary>
    public SvgCircle Cir(Vector cen, float radius)
    {
      SvgCircle cir = new SvgCircle();
      PointF scen = cen;
      Xform(ref scen);
      cir.CenterX = scen.X;
      cir.CenterY = scen.Y;
      cir.Radius = radius * HScale;
      cir.Fill = fillclr;
      cir.Stroke = strokeclr;
      cir.StrokeWidth = 0.04f;
      if (AddToChilds)
        Children.Add(cir);
      return cir;
    }
    /// <summary>
    /// Marks a point with a filled circle and a cross whose arms are 1.5 times the radius.
    /// </summary>
    public void CirPt(Vector pt, float radius = 2, bool xform = true, Color clr = new Color())
    {
      FilledCir(pt, radius, xform, clr);
      Pt(pt, radius*1.5f, xform, clr);
    }
    public void CirPt(PointF pt, float radius = 2, bool xform = true, Color clr = new Color())
    {
      FilledCir(pt, radius, xform, clr);
      Pt(pt, radius * 1.5f, xform, clr);
    }
    public SvgCircle FilledCir(Vector cen, float radius = 1, bool xform = true, Color clr = new Color())
    {
      SvgCircle cir = new SvgCircle();
      PointF scr = cen;
      if (xform)
        Xform(ref scr);
      cir.CenterX = scr.X;
      cir.CenterY = scr.Y;
      cir.Radius = radius * HScale;
      cir.Fill = fillclr;
      cir.Stroke = strokeclr;
      cir.StrokeWidth = 0.001f;
      // A default Color means no colour was given and the current stroke is kept.
      if (clr != new Color())
        cir.Stroke = new SvgColourServer(clr);
      if (AddToChilds)
        Children.Add(cir);
      return cir;
    }
    public void Pt(int x, int y, float mul = 2, bool xform = true, Color clr = new Color())
    {
      PointF cen = new PointF(x, y);
      Pt(cen.toV(), mul, xform, clr);
    }
    public void Pt(PointF pt, float mul = 2, bool xform = true, Color clr = new Color())
    {
      Pt(pt.toV(), mul, xform, clr);
    }
    /// <summary>
    /// Cross arms are mul output units long: they are divided by the scale here and multiplied back
    /// by Xform.
    /// </summary>
    public void Pt(Vector pt, float mul = 2, bool xform = true, Color clr = new Color())
    {
      Vector vertdir = new Vector(mul / HScale, 0);
      Vector hordir = new Vector(0, mul / VScale);
      SvgLine l1=Line((pt + hordir).toPF(), (pt - hordir).toPF(), xform);
      SvgLine l2 =Line((pt + vertdir).toPF(), (pt - vertdir).toPF(), xform);
      if (clr != new Color())
      {
        SvgPaintServer col=new SvgColourServer(clr);
        l1.Stroke = col;
        l2.Stroke = col;
      }
    }

    /// <summary>
    /// Uses raw output coordinates and a fixed black stroke; the fill defaults to black when no
    /// colour is given.
    /// </summary>
    public SvgCircle FilledCirnoXform(Vector cen, float radius = 1, Color? clr = null)
    {
      SvgCircle cir = new SvgCircle();
      PointF scr = cen;
      cir.CenterX = scr.X;
      cir.CenterY = scr.Y;
      cir.Radius = radius;
      cir.Fill = new SvgColourServer(clr??System.Drawing.Color.Black);
      cir.Stroke = new SvgColourServer(System.Drawing.Color.Black);
      cir.StrokeWidth = 0.001f;
      if (AddToChilds)
        Children.Add(cir);
      return cir;
    }
    /// <summary>
    /// Labels each path vertex with its index at 0.3 size; the close flags collected in dumbclose
    /// are not used.
    /// </summary>
    public void NumPts(SvgPath pth)
    { 
      var dumbclose = new List<bool>();
      var pts = PathBuilder.Points(pth, ref dumbclose);
      for (int i = 0; i < pts.Count; i++)
      {
        var item = pts[i];
        Labelit(i.ToString(), item.toPF(), 0, 0, 0.3f);
      }
    }
    /// <summary>
    /// Corners are mapped first, so pt1 should be the model lower-left and pt3 the upper-right.
    /// With TopY 100 and unit scales, (0,0) and (10,5) give a 10 by 5 rectangle placed at (0,95).
    /// </summary>
    public SvgRectangle Rect(PointF pt1, PointF pt3)
    {
      Xform(ref pt1);
      Xform(ref pt3);
      PointF pt2 = new PointF(pt3.X, pt1.Y);
      PointF pt4 = new PointF(pt1.X, pt3.Y);
      SvgRectangle rect = new SvgRectangle();
      rect.Width = pt3.X - pt1.X;
      rect.Height = pt1.Y - pt3.Y;

      SvgPoint xy = new SvgPoint(pt1.X, pt1.Y);
      rect.X = pt4.X;
      rect.Y = pt4.Y;
      rect.Stroke = strokeclr;
      rect.StrokeWidth = strokewidth;
      rect.Fill = fillclr;
      if (AddToChilds)
        Children.Add(rect);
      return rect;
    }
  }
}
