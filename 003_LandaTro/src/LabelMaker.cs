/*
 * Builds a PDF of labels for carpets read from XML or TEC files. The constructor opens the
 * PdfDocument, sets its info and creates the Arial regular and bold fonts. AddLabel adds one or
 * two 105 by 148.5 mm pages per carpet, AddLabelTalvozo draws one of four horizontal strips on an
 * A4 page, and CreatePdf writes the file last. Label texts come from the carpet unless
 * OverrideTexts has set a replacement in tx. Registry values read through RegMgr switch colour
 * fills, single-page mode, the first-line text scale and the strip layout.
 */
using System;
using System.Windows.Forms;
using PdfFileWriter;
using EvvaLio;

namespace LandaTro
{
    public class LabelMaker
    {
        /// <summary>
        /// AddLabelTalvozo reads these layouts as an integer from the LayoutIndex registry value,
        /// so 0 is eA6, 1 is eTalvozoTxt and 2 is eTalvozoQR.
        /// </summary>
        public enum eLayout
        {
            eA6,
            eTalvozoTxt,
            eTalvozoQR
        }
        /// <summary>
        /// This content stream is shared by all instances and across AddLabelTalvozo calls: the
        /// call with nth 0 creates a new A4 page and stores its contents here, and the calls for
        /// strips 1 to 3 draw into it.
        /// </summary>
        public static PdfContents gl_cont = null;
        PdfDocument docu;
        PdfFont NormalFont;
        PdfFont BoldFont;
        String pdffilename;
        /// <summary>
        /// Override texts set by OverrideTexts, indexed 0 to 9 in the order of its parameters; a
        /// null entry means the carpet's own value is used.
        /// </summary>
        String[] tx = new String[10];

        String logopath;
        /// <summary>
        /// 0 means ready, 1 means the document could not be created, and 2 means AddLabel found no
        /// input file; any non-zero value stays set and makes later add and CreatePdf calls return
        /// it.
        /// </summary>
        int ErrCode;

        public LabelMaker(string filename)
        {
            try
            {
                docu = new PdfDocument(filename);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                // Document and fonts stay unset; AddLabel, AddLabelTalvozo and CreatePdf check
                // ErrCode first and return it instead of touching the document.
                ErrCode = 1;
                return;
            }
            tx = null;
            ErrCode = 0;

            // Pictures flagged as user pictures are looked up in this folder, which starts as the
            // application folder until SetLogoPath changes it.
            logopath = Application.StartupPath;
            PdfInfo info = PdfInfo.CreatePdfInfo(docu);
            info.Title("MELMEREN Label");
            info.Author("Example Software");
            info.Keywords("MELMEREN,AutoCAD,StatiCAD,Bewehrung");
            info.Subject("MELMEREN Label (Version 1.0)");

            NormalFont = PdfFont.CreatePdfFont(docu, "Arial", System.Drawing.FontStyle.Regular, true);
            BoldFont = PdfFont.CreatePdfFont(docu, "Arial", System.Drawing.FontStyle.Bold, true);

            pdffilename = filename;
            // Every override starts as null, so each label text comes from the carpet until
            // OverrideTexts replaces it.
            tx = new string[10];
            for (int i = 0; i < tx.Length; i++)
                tx[i] = null;
        }

        public bool IsFileError()
        {
            return ErrCode == 1;
        }
        /// <summary>
        /// Converts millimetres to PDF points, one point being 1/72 inch or about 0.3528 mm; for
        /// example 105 mm gives about 297.6 points.
        /// </summary>
        double ToPt(double mmval)
        {
            return mmval / 0.352777778;
        }
        /// <summary>
        /// Draws an image file scaled to a height in millimetres, with the width following the
        /// pixel aspect ratio. Returns false and draws nothing when the file is missing; callers
        /// ignore the result, so a missing picture leaves its place empty.
        /// </summary>
        bool InsPicture(bool isuserpic, String filename, PdfDocument docu, PdfContents conti, double heinmm, double x, double y = 10)
        {
            String folder = isuserpic ? logopath : Application.StartupPath;
            folder += "\\";
            String fn = folder + filename;
            if (!System.IO.File.Exists(fn))
                return false;
            PdfImage img = new PdfImage(docu);
            img.Resolution = 96;
            img.ImageQuality = 50;
            img.LoadImage(fn);

            PointD xyl = new PointD(ToPt(105), ToPt(148.5));

            // Saving the graphics state keeps the translation below local to this picture;
            // RestoreGraphicsState undoes it before the next drawing.
            conti.SaveGraphicsState();
            double hei = ToPt(heinmm);
            double heightToWidth = (double)img.HeightPix / img.WidthPix;
            // A 200 by 100 pixel image gives a ratio of 0.5, so a height of 26 mm, about 73.7
            // points, yields a width of about 147.4 points.
            double width = hei / heightToWidth;
            double xpos;
            // An x of 0 centres the picture horizontally on the 105 mm width; otherwise x is
            // millimetres from the left edge. y is millimetres from the bottom edge.
            if (x == 0)
            {
                xpos = (xyl.X - width) / 2;
                conti.Translate(xpos, ToPt(y));
            }
            else
            {
                conti.Translate(ToPt(x), ToPt(y));
            }

            PdfRectangle imgRect = img.ImageSizePosition(width, heightToWidth * width, System.Drawing.ContentAlignment.MiddleCenter);
            conti.DrawImage(img, imgRect.Left, imgRect.Bottom, imgRect.Width, imgRect.Height);

            conti.RestoreGraphicsState();
            return true;
        }
        /// <summary>
        /// Strips one trailing backslash because InsPicture appends its own separator; the path
        /// must not be empty, as its last character is read.
        /// </summary>
        public void SetLogoPath(String path)
        {
            String last = path.Substring(path.Length - 1);
            if (last[0] == '\\')
                path = path.Substring(0, path.Length - 1);
            logopath = path;
        }
        /// <summary>
        /// Each non-null argument replaces the matching text on later labels, and a null argument
        /// leaves the earlier value in place. An empty string is kept as an override, which for
        /// phone and fax in AddLabel suppresses the Fon or Fax line.
        /// </summary>
        public void OverrideTexts(String Hersteller_name,
                                  String Hersteller_str,
                                  String Hersteller_PLZ,
                                  String Hersteller_tel,
                                  String Hersteller_fax,
                                  String ProjNr,
                                  String Baustelle,
                                  String Bauteilbez,
                                  String BauteilNr,
                                  String Projektvollname
          )
        {
            if (Hersteller_name != null) tx[0] = Hersteller_name;
            if (Hersteller_str != null) tx[1] = Hersteller_str;
            if (Hersteller_PLZ != null) tx[2] = Hersteller_PLZ;
            if (Hersteller_tel != null) tx[3] = Hersteller_tel;
            if (Hersteller_fax != null) tx[4] = Hersteller_fax;
            if (ProjNr != null) tx[5] = ProjNr;
            if (Baustelle != null) tx[6] = Baustelle;
            if (Bauteilbez != null) tx[7] = Bauteilbez;
            if (BauteilNr != null) tx[8] = BauteilNr;
            if (Projektvollname != null) tx[9] = Projektvollname;
        }
        /// <summary>
        /// Builds the QR image from the carpet number and the project number, plus the drawing
        /// number when the carpet is not flagged as pxml, each joined by a space. For example,
        /// number A12 with project 4711 encodes as "A12 4711" before any drawing number. Returns
        /// null when there is no carpet or its number is null or empty, and callers then skip the
        /// QR code.
        /// </summary>
        PdfImage DoQr(Carpet carp)
        {
            if (carp == null) return null;
            if (carp.Nr == null) return null;
            if (carp.Nr.Length == 0) return null;
            QREncoder qrenc = new QREncoder();
            // Possible errorlevels are: ECC_L, ECC_M, ECC_Q & ECC_H
            qrenc.ErrorCorrection = ErrorCorrection.ECC_H;
            qrenc.ModuleSize = 1; //1-4 Pixels per module are supported
            qrenc.QuietZone = 4;  // margin size around the code in multples of the module size
            String fullname = carp.Nr + " ";
            fullname += tx[5] == null ? carp.BtData.ProjNr : tx[5];
            if (!carp.Ispxml)
            {
                fullname += " ";
                fullname += tx[8] == null ? carp.BtData.DwgNr_pxml : tx[8];
            }
            qrenc.Encode(fullname);

            PdfImage qr = new PdfImage(docu);
            qr.LoadImage(qrenc);
            return qr;
        }
        /// <summary>
        /// Reads the carpet from tecpath and appends a 105 by 148.5 mm label page, followed by a
        /// second page of the same size unless the SinglePage registry value is 1. Returns 0 on
        /// success, the stored error code after a constructor failure, or 2 when the file is
        /// missing. That 2 is kept in ErrCode, so every later AddLabel and CreatePdf call on this
        /// instance also returns 2.
        /// </summary>
        public int AddLabel(string tecpath)
        {
            // Registry setzen, falls nötig:
            if (RegMgr.GetRegRoot() == "unknown")
                RegMgr.SetRegRoot("Software\\MELMEREN\\Label");

            bool TG_Versetzen = true;
            // This check comes after the registry root is set, so the root is set even when the
            // document could not be opened.
            if (ErrCode != 0) return ErrCode;

            if (!System.IO.File.Exists(tecpath))
            {
                MessageBox.Show(String.Format("Path does not exist '{0}'", tecpath));
                return ErrCode = 2;
            }

            Carpet carp = new Carpet();
            carp.ReadXMLorTEC(tecpath);

            // xyl is the page size in points, xyb the lower right corner and xyt the lower left
            // origin; xyt and xyb size the colour fills.
            PointD xyl = new PointD(ToPt(105), ToPt(148.5));
            PointD xyb = new PointD(ToPt(105), ToPt(0));
            PointD xyt = new PointD(ToPt(0), ToPt(0));

            PdfPage page = new PdfPage(docu, xyl.X, xyl.Y);
            PdfContents cont = new PdfContents(page);




            // Texte links/rechts ------------------------------
            int altTxFact = RegMgr.ReadInt("Tx1Fact", 100);
            // Tx1Fact is a percentage applied only to the first address line, and 0 is treated as
            // 100; for example 80 turns the 15 point size into 12.
            if (altTxFact == 0)
                altTxFact = 100;
            double hei = 30;
            double textX = ToPt(50);
            double midx = xyl.X / 2;
            //          HerstellerKurztext 
            textX = ToPt(40);
            //          Herstellertext
            textX = ToPt(30);
            //          Standardtexte Alle Texte
            double fontSize = 15;

            // Address lines are placed in millimetres from the bottom edge: 110, 105 and 100 for
            // name, street and town, and 92 and 87 for phone and fax.
            double lineStep = 5;
            double top = 110.0;
            double top2 = top - lineStep;
            double top3 = top2 - lineStep;
            double top4 = 92;
            double top5 = top4 - lineStep;

            String phone = tx[3] == null ? carp.alleAddr[0].Tel : tx[3];
            String fax = tx[4] == null ? carp.alleAddr[0].Fax : tx[4];
            cont.DrawText(NormalFont, fontSize * altTxFact / 100, textX, ToPt(top), TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, tx[0] == null ? carp.alleAddr[0].Name1 + " " + carp.alleAddr[0].Name2 : tx[0]);
            cont.DrawText(NormalFont, fontSize, textX, ToPt(top2), TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, tx[1] == null ? carp.alleAddr[0].Strasse : tx[1]);
            cont.DrawText(NormalFont, fontSize, textX, ToPt(top3), TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, tx[2] == null ? carp.alleAddr[0].PLZAndOrt : tx[2]);
            // The phone and fax lines are left out when the chosen text is empty, whether it came
            // from the carpet address or an override.
            if (phone != "") cont.DrawText(NormalFont, fontSize, textX, ToPt(top4), TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, "Fon:" + phone);
            if (fax != "") cont.DrawText(NormalFont, fontSize, textX, ToPt(top5), TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, "Fax:" + fax);

            // Titel rechts
            double titleSize = 20;

            double titleStep = 8; // vom unterem Rand
            double posy1 = 75;
            double posy2 = posy1 - titleStep;

            String fulltext = (tx[5] == null ? carp.BtData.ProjNr : tx[5]) + " ";
            fulltext += tx[9] == null ? carp.BtData.ProjBez : tx[9];
            PdfFont font = NormalFont;
            // The title font shrinks for long texts: a 24-character title keeps factor 1 (27/27),
            // while a 42-character one gets 27/45 = 0.6, i.e. 12 points. Only this line is scaled;
            // the component line below always uses 20 points.
            double titleScale = Math.Min(1, (double)27 / (fulltext.Length + 3));

            double lastx = midx + ToPt(4);
            cont.DrawText(font, titleSize * titleScale, lastx, ToPt(posy1), TextJustify.Center, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, fulltext);
            cont.DrawText(font, titleSize, lastx, ToPt(posy2), TextJustify.Center, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, tx[8] == null ? carp.BtData.Component_pxml : tx[8]);

            // Colorvektor daneben und Lage auf 2 OK
            // Farbe schon gesetzt 156 157 159
            bool doColor = RegMgr.ReadInt("DoFill", 0) == 1;
            System.Drawing.Color LageColor = System.Drawing.Color.FromArgb(156, 157, 159);
            // Colored label
            if (doColor)
            {
                cont.SaveGraphicsState();
                int idx = carp.LageIndex();
                if (idx == 1)
                    LageColor = System.Drawing.Color.FromArgb(157, 157, 156);
                if (idx == 2)
                    LageColor = System.Drawing.Color.FromArgb(22, 65, 148);
                if (idx == 3)
                    LageColor = System.Drawing.Color.FromArgb(220, 13, 21);
                if (idx == 4)
                    LageColor = System.Drawing.Color.FromArgb(2, 153, 57);
                cont.SetColorNonStroking(LageColor);
                cont.DrawRectangle(xyt, new SizeD(xyb.X, ToPt(30)), PaintOp.Fill);
                cont.RestoreGraphicsState();
            }

            // Text in der Mitte
            double numberY = 48;
            cont.DrawText(BoldFont, hei, xyl.X / 2, ToPt(numberY), TextJustify.Center, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, carp.Nr);

            String sizeText = XL.T("L/B");
            // Adding 0.5 before the int cast rounds a positive weight to whole kilograms: 34.5
            // gives 35 and 34.4 gives 34.
            int roundedKg = (int)(carp.Weight + 0.5);
            // The text from XL.T is followed by a colon, width/length in millimetres and the
            // weight, e.g. ":1200/2400 mm 35 kg" after that text.
            sizeText = sizeText + ":" + String.Format("{0}/{1} mm {2} kg", carp.Width_i, carp.Length_i, roundedKg);

            cont.DrawText(font, fontSize, midx, ToPt(numberY - titleStep - 2), TextJustify.Center, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, sizeText);

            // Plattenholz Bild oben links
            // 1:1.4  40/56-> 30*10/7 = 42.857
            int pictureHeight = 26;
            // The picture and its height in millimetres depend on the carpet's MelmerenType,
            // compared exactly and case-sensitively; unmatched types use MelmeRen_int2.jpg at 26
            // mm.
            String typePicture = "MelmeRen_int2.jpg";
            if (carp.MelmerenType == "RED")
            {
                typePicture = "MelmeRen-RED.jpg";
                pictureHeight = 22;
            }
            else if (carp.MelmerenType == "Wall Plate" || carp.MelmerenType == "Wand" || carp.MelmerenType == "Wall")
            {

                typePicture = "melmeren wall2.jpg";
                pictureHeight = 20;
            }
            else if (carp.MelmerenType == "MELMEREN DYN" || carp.MelmerenType == "DYN")
            {

                typePicture = "MELMEREN DYN.jpg";
                pictureHeight = 23;
            }
            // The picture sits 5 mm from the left on the bottom edge; the QR code follows at 75 mm
            // from the left with a width of 26 mm.
            InsPicture(false, typePicture, docu, cont, pictureHeight, 5, 0);
            PdfImage qr = DoQr(carp);
            if (qr != null)
                cont.DrawImage(qr, ToPt(75), ToPt(0), ToPt(26));

            // Logo oben rechts
            InsPicture(true, "2.bmp", docu, cont, 29, 75, 117); // vierkant 50^2      
            InsPicture(true, "1.bmp", docu, cont, 26, 10, 120); // vierkant 50^2      

            if (RegMgr.ReadInt("SinglePage", 0) == 1)
                return 0;

            // On the second page with colour on, the whole page is filled with the position colour
            // and a white 20 mm strip from 25 mm up holds the carpet number at 28 mm. The QR code
            // spans the full page width from 32 mm up.
            PdfPage sheet2 = new PdfPage(docu, xyl.X, xyl.Y);
            PdfContents cont2 = new PdfContents(sheet2);

            // Colored label
            if (doColor)
            {
                cont2.SaveGraphicsState();
                cont2.SetColorNonStroking(LageColor);
                cont2.DrawRectangle(xyt, new SizeD(xyl.X, xyl.Y), PaintOp.Fill);

                // Schild
                cont2.SetColorNonStroking(System.Drawing.Color.White);
                PointD xy0 = new PointD(ToPt(0), ToPt(25));
                cont2.DrawRectangle(xy0, new SizeD(xyl.X, ToPt(20)), PaintOp.Fill);
                cont2.RestoreGraphicsState();



            }

            if (TG_Versetzen && qr != null)
            {
                cont2.DrawImage(qr, ToPt(0), ToPt(32), xyl.X);
            }

            // Text in der Mitte
            cont2.DrawText(BoldFont, hei, xyl.X / 2, ToPt(28), TextJustify.Center, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, carp.Nr);

            // Plattenholz Bild oben links. Nur wegen Rotation !
            InsPicture(false, typePicture, docu, cont2, 20, 0, 7);

            return 0;

        }
        /// <summary>
        /// Draws one carpet label as a horizontal strip on an A4 portrait page, four strips to a
        /// page; nth selects the strip, from 0 at the top to 3 at the bottom. The call with nth 0
        /// must come first for each page, since only it creates the page and stores its contents in
        /// gl_cont for later calls. Returns 0 on success, the stored error code, or 1 when tecpath
        /// is missing, which unlike AddLabel leaves ErrCode unchanged.
        /// </summary>
        public int AddLabelTalvozo(string tecpath,int nth)
        {
            // Registry setzen, falls nötig:
            if (RegMgr.GetRegRoot() == "unknown")
                RegMgr.SetRegRoot("Software\\MELMEREN\\Label");

            if (ErrCode != 0) return ErrCode;
            if (!System.IO.File.Exists(tecpath))
            {
                MessageBox.Show(String.Format("Path does not exist '{0}'", tecpath));
                return 1;
            }

            Carpet carp = new Carpet();
            carp.ReadXMLorTEC(tecpath);


            double pageWidth = 210;
            double pageHeight = 297;
            PointD xyl = new PointD(ToPt(pageWidth), ToPt(pageHeight));
            PointD xyb = new PointD(ToPt(pageWidth), ToPt(0));
            PointD xyt = new PointD(ToPt(0), ToPt(0));

            PdfPage page;

            if (nth == 0)
            {
                page = new PdfPage(docu, xyl.X, xyl.Y);
                gl_cont = new PdfContents(page);
      
            }
            PdfContents cont = gl_cont;
            // The strip offset from the bottom is (3 - nth) * 74 + 3, so nth 0 gives 225, nth 1
            // gives 151, nth 2 gives 77 and nth 3 gives 3.
            double yOffset = (3-nth) * 74;
            yOffset += 3;

            // Texte rechts ------------------------------
            int altTxFact = RegMgr.ReadInt("Tx1Fact", 100);
            if (altTxFact == 0)
                altTxFact = 100;
            double textX = ToPt(50);
            double midx = xyl.X / 2;
            //          HerstellerKurztext 
            textX = ToPt(40);
            //          Herstellertext
            textX = ToPt(30);
            //          Standardtexte Alle Texte
            double fontSize = 15;

            double lineStep = 5;
            double top = 110.0;
            double top2 = top - lineStep;

            String phone = tx[3] == null ? carp.alleAddr[0].Tel : tx[3];
            String fax = tx[4] == null ? carp.alleAddr[0].Fax : tx[4];

            double titleStep = 8; // vom unterem Rand
            double posy1 = 75;
            double posy2 = posy1 - titleStep;

            String projstr = tx[5] == null ? carp.BtData.ProjNr : tx[5]; ;
            String fulltext = (tx[5] == null ? carp.BtData.ProjNr : tx[5]) + " ";
            fulltext += tx[9] == null ? carp.BtData.ProjBez : tx[9];
            String jobnummer = tx[9] == null ? carp.BtData.ProjBez : tx[9];
            PdfFont font = NormalFont;
            double titleScale = Math.Min(1, (double)27 / (fulltext.Length + 3));

            double lastx = midx + ToPt(4);
            // Colorvektor daneben und Lage auf 2 OK
            // Farbe schon gesetzt 156 157 159
            bool doColor = RegMgr.ReadInt("DoFill", 0) == 1;
            doColor = false;
            System.Drawing.Color LageColor = System.Drawing.Color.FromArgb(156, 157, 159);
            // Colored label
            if (doColor)
            {
                cont.SaveGraphicsState();
                int idx = carp.LageIndex();
                if (idx == 1)
                    LageColor = System.Drawing.Color.FromArgb(157, 157, 156);
                if (idx == 2)
                    LageColor = System.Drawing.Color.FromArgb(22, 65, 148);
                if (idx == 3)
                    LageColor = System.Drawing.Color.FromArgb(220, 13, 21);
                if (idx == 4)
                    LageColor = System.Drawing.Color.FromArgb(2, 153, 57);
                cont.SetColorNonStroking(LageColor);
                cont.DrawRectangle(xyt, new SizeD(xyb.X, ToPt(30)), PaintOp.Fill);
                cont.RestoreGraphicsState();
            }

            
            // Captions sit at x 21 and values at x 41; order text is 52 above the strip offset,
            // project text 42, and the large carpet number 8.
            double ti1 = 21;
            double ti2 = ti1 + 20;
            double to1 = 52 + yOffset;
            Ext.DrawTextT(cont, NormalFont, 10, ti1, to1, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, "Auftrag", false);
            Ext.DrawTextT(cont, BoldFont, 13, ti2, to1, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, projstr, false);

            Ext.DrawTextT(cont, NormalFont, 10, ti1, 42 + yOffset, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, "Projekt", false);
            Ext.DrawTextT(cont, BoldFont, 13, ti2, 42 + yOffset, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, jobnummer, false);

            Ext.DrawTextT(cont, BoldFont, 25, ti1, 8 + yOffset, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, carp.Nr, false);

            // Text horizontal
            LabelMaker.eLayout whichlayout = (LabelMaker.eLayout)(RegMgr.ReadInt("LayoutIndex", 0));
            // Layout eTalvozoTxt repeats order and project text at 130 mm from the left.
            if (whichlayout == eLayout.eTalvozoTxt)
            {
                double repeatX = 130;
                Ext.DrawTextT(cont, NormalFont, 10, repeatX, to1, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, "Auftrag", false);
                Ext.DrawTextT(cont, BoldFont, 12, repeatX, 52 - 15 + yOffset, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, projstr, false);
                Ext.DrawTextT(cont, BoldFont, 12, repeatX, 52 - 26 + yOffset, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, jobnummer, false);
            }

            // Textauswahl im Bild ____________________________
            Ext.DrawTextT(cont, BoldFont, 22, 166, 8 + yOffset, TextJustify.Center, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, carp.Nr, false);

            String sizeText = XL.T("L/B");
            int roundedKg = (int)(carp.Weight + 0.5);
            sizeText = sizeText + ":" + String.Format("{0}/{1} mm", carp.Width_i, carp.Length_i);

            // Unlike AddLabel, size and weight go on two lines at x 22: width/length at 27 above
            // the strip offset, and the weight, rounded as in AddLabel, 8 below that.
            double sizeX = 22;
            double sizeY = sizeX + 5;
            Ext.DrawTextT(cont, font, fontSize, sizeX, sizeY+yOffset, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, sizeText, false);
            Ext.DrawTextT(cont, font, fontSize, sizeX, sizeY - 8 + yOffset, TextJustify.Left, 0, System.Drawing.Color.Black, System.Drawing.Color.Black, "Gewicht: " + roundedKg.ToString() + " kg", false);

            // Bilder ____________________________
            // Plattenholz Bild oben links
            // 1:1.4  40/56-> 30*10/7 = 42.857
            String typePicture = "MelmeRen_int2.jpg";
            if (carp.MelmerenType == "RED")
                typePicture = "MelmeRen-RED.jpg";
            else if (carp.MelmerenType == "Wall Plate" || carp.MelmerenType == "Wand" || carp.MelmerenType == "Wall")
                typePicture = "melmeren wall2.jpg";
            else if (carp.MelmerenType == "MELMEREN DYN" || carp.MelmerenType == "DYN")
                typePicture = "MELMEREN DYN.jpg";
            // The picture choice matches AddLabel, but every type is drawn 17 mm high, once at 78
            // and once at 145 from the left, 51 above the strip offset.
            InsPicture(false, typePicture, docu, cont, 17, 78, 51 + yOffset);
            InsPicture(false, typePicture, docu, cont, 17, 145, 51 + yOffset);

            // QR Code
            PdfImage qr = DoQr(carp);
            if (qr != null)
            {
                // The QR code is moved 3 to the left and widened by 3, so it starts at 88 with a
                // width of 33, 4.5 above the strip offset.
                int qrNach = 3;
                Ext.DrawImageT(cont, qr, 91- qrNach, 4.5+ yOffset,30+qrNach, false);    
                // Layout eTalvozoQR adds a second, larger QR code on the right of the strip.
                if(whichlayout == eLayout.eTalvozoQR)
                    Ext.DrawImageT(cont, qr, 146, 14 + yOffset, 38, false);
            }
      
            return 0;
        }

        /// <summary>
        /// Writes the document to the file given to the constructor and, by default, starts a
        /// process on that file path; call it after all labels are added. Returns the stored error
        /// code without writing when the constructor or AddLabel failed.
        /// </summary>
        public int CreatePdf(bool startpdfreader = true)
        {
            if (ErrCode != 0) return ErrCode;

            docu.CreateFile();
            if (startpdfreader)
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo = new System.Diagnostics.ProcessStartInfo(pdffilename);
                p.Start();
            }
            return ErrCode;
        }
    }
}
