using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EvvaLio;
using XMLExt;

namespace LandaTro
{
    /// <summary>
    /// A reinforcement carpet: parallel bars held by bands that run across them, read from one
    /// .tec or .pxml file. X runs along the bars (a bar starts at QuerMas and is Len long), Y along
    /// the carpet (a bar lies at Offset); whole millimetres. The pxml format sees the carpet from
    /// the other side: a pxml X is the tec X mirrored over the width, x' = Width_i - x.
    /// </summary>
    public class Carpet
    {
        // Bands run along Y every 1550 mm of X, starting at the format's band offset.
        const int BandStep = 1550;
        const double SteelDensity = 7850; // kg/m³
        // Cross-section of a band in mm², the width and height BandData.WriteXml writes.
        const double BandSection = 18 * 0.8;

        public List<Stab3d> Bars = new List<Stab3d>();
        public List<SubCarpet> SubCarps = new List<SubCarpet>();
        public List<CAddress> alleAddr = new List<CAddress>();
        public BauteilData BtData;
        public string Nr = "";
        public int Lfdnr;
        public bool Ispxml;
        public string OrigPath = "";
        public int indexToList = -1;
        public string MelmerenType = "";
        public int Width_i;
        public int Length_i;
        public double BandMass_pxml;
        public double SpiralMass_pxml;
        public double Weight;
        public string RingLen = "";
        public int BandOffset_tec;
        public int BandOffset_pxml;

        List<BandData> bands = new List<BandData>();
        // The file that the RED output is named after and placed beside.
        string namePath = "";

        public Carpet()
        {
            for (int i = 0; i < 4; i++)
                alleAddr.Add(new CAddress());
            BtData = new BauteilData
            {
                Proj = "", ProjNr = "", ProjBez = "", DwgNr_pxml = "", Component_pxml = "", DwgAuthor_pxml = "",
                AppName = "", AppVer = "", AppGuid = ""
            };
        }

        /// <summary>
        /// Copies of from's bars in from's format; number, header, addresses, type and RED name
        /// come from head. It has no bands and no sub-carpets yet.
        /// </summary>
        public Carpet(Carpet from, Carpet head, string path) : this()
        {
            foreach (Stab3d bar in from.Bars)
                Bars.Add(new Stab3d(bar));
            Ispxml = from.Ispxml;
            BandOffset_tec = from.BandOffset_tec;
            BandOffset_pxml = from.BandOffset_pxml;
            Nr = head.Nr;
            Lfdnr = head.Lfdnr;
            BtData = head.BtData;
            alleAddr = head.alleAddr;
            MelmerenType = head.MelmerenType;
            namePath = head.namePath;
            OrigPath = path;
        }

        internal static double BarKg(Stab3d bar)
        {
            return bar.Len / 1000.0 * bar.BarSectArea() * 1e-6 * SteelDensity;
        }

        public double BarMass
        {
            get { return Bars.Sum(b => BarKg(b)); }
        }

        public int PosInt()
        {
            string digits = new string(Nr.Where(c => c >= '0' && c <= '9').ToArray());
            int pos;
            if (!int.TryParse(digits, out pos))
                return -1;
            return pos;
        }

        public string PosTxt()
        {
            return Nr;
        }

        public string CombiPosTxt()
        {
            if (SubCarps.Count == 0)
                return PosTxt();
            return string.Join("+", SubCarps.Select(s => s.PosTxt()));
        }

        public void Recalc_Wi_Le()
        {
            if (Bars.Count == 0)
            {
                Width_i = Length_i = 0;
                return;
            }
            Width_i = Bars.Max(b => b.QuerMas + b.Len) - Bars.Min(b => b.QuerMas);
            Length_i = Bars.Max(b => b.Offset) - Bars.Min(b => b.Offset);
        }

        /// <summary>
        /// GetXBaseValue() + QuerMas is an X measured from the first band, so the X of two carpets
        /// compare on one band grid.
        /// </summary>
        public int GetXBaseValue()
        {
            return -(Ispxml ? BandOffset_pxml : BandOffset_tec);
        }

        public float ConvX(float x)
        {
            return Ispxml ? x : Width_i - x;
        }

        public int GetOtherQuerMas(Stab3d b)
        {
            return Width_i - b.QuerMas - b.Len;
        }

        public int GetOtherOffset(BandData b)
        {
            return Width_i - b.Offset;
        }

        // One band at every X of the grid offset + k * BandStep within the bars' X range.
        List<BandData> GridBands(int offset)
        {
            List<BandData> grid = new List<BandData>();
            if (Bars.Count == 0)
                return grid;
            int minx = Bars.Min(b => b.QuerMas);
            int maxx = Bars.Max(b => b.QuerMas + b.Len);
            int x = offset + (int)Math.Ceiling((minx - offset) / (double)BandStep) * BandStep;
            for (; x <= maxx; x += BandStep)
                grid.Add(new BandData { Offset = x, Name = "Band " + (grid.Count + 1), SpiralDs = 12 });
            return grid;
        }

        public void BuildTecBands()
        {
            bands = GridBands(BandOffset_tec);
        }

        /// <summary>
        /// The first band in pxml terms is the mirror of the last band of the tec grid.
        /// </summary>
        public void CalcOtherBandOffset()
        {
            int maxx = Bars.Count == 0 ? 0 : Bars.Max(b => b.QuerMas + b.Len);
            int lastx = BandOffset_tec + (int)Math.Floor((maxx - BandOffset_tec) / (double)BandStep) * BandStep;
            BandOffset_pxml = Width_i - lastx;
        }

        /// <summary>
        /// A carpet without bands gets them on its band grid (rebuild does so always); then each
        /// band takes its values from the bars that cross it, and bands no bar crosses are dropped.
        /// </summary>
        public void RecalcBands(bool rebuild)
        {
            if (rebuild || bands.Count == 0)
                bands = GridBands(Ispxml ? BandOffset_pxml : BandOffset_tec);
            foreach (BandData band in bands)
            {
                List<Stab3d> crossing = Bars.Where(b => b.QuerMas <= band.Offset && band.Offset <= b.QuerMas + b.Len).ToList();
                band.BarCount = crossing.Count;
                if (crossing.Count == 0)
                    continue;
                band.AreaBars = crossing.Sum(b => b.BarSectArea());
                band.miny = band.startY = crossing.Min(b => b.Offset);
                band.maxy = band.endY = crossing.Max(b => b.Offset);
            }
            bands.RemoveAll(b => b.BarCount == 0);
            RingLen = Length_i.ToString();
            BandMass_pxml = bands.Sum(b => b.Len() / 1000.0 * BandSection * 1e-6 * SteelDensity);
            SpiralMass_pxml = bands.Sum(b => b.Len() / 1000.0 * b.SpiralWeight());
        }

        /// <summary>
        /// Reinforcement layer 1 to 4 from the folder that holds the file the carpet is named after
        /// (as UtilB.Find_Tec_Pxml names the layer folders); a file in an output folder Red takes
        /// its parent; else 0.
        /// </summary>
        public int LageIndex()
        {
            string[] parts = namePath.Split('\\', '/');
            int folder = parts.Length - 2;
            if (folder >= 0 && parts[folder].ToUpperInvariant() == "RED")
                folder--;
            if (folder < 0)
                return 0;
            switch (parts[folder].ToUpperInvariant())
            {
                case "UETA": case "1": return 1;
                case "UXSI": case "2": return 2;
                case "OXSI": case "3": return 3;
                case "OETA": case "4": return 4;
            }
            return 0;
        }

        /// <summary>
        /// The longest bar of the first row; x is its start on the band grid.
        /// </summary>
        public int FirstRowMaxLen(out int x)
        {
            int first = Bars.Min(b => b.Offset);
            Stab3d longest = Bars.Where(b => b.Offset == first).OrderByDescending(b => b.Len).First();
            x = GetXBaseValue() + longest.QuerMas;
            return longest.Len;
        }

        /// <summary>
        /// The X range, on the band grid, of the first part, where an inner carpet is rolled in:
        /// the bars of the first sub-carpet, or all bars.
        /// </summary>
        public Stab3d AppendingRange()
        {
            List<Stab3d> part = Bars;
            if (SubCarps.Count != 0)
                part = Bars.GetRange(SubCarps[0].firstBar, Math.Min(SubCarps[0].lastBar, Bars.Count) - SubCarps[0].firstBar);
            int minx = part.Min(b => b.QuerMas);
            int maxx = part.Max(b => b.QuerMas + b.Len);
            return new Stab3d { QuerMas = GetXBaseValue() + minx, Len = maxx - minx };
        }

        /// <summary>
        /// The largest distance between a bar's middle and the middle of the bars' X range.
        /// </summary>
        public int MaxBarShiftFromCenter()
        {
            double mid = (Bars.Min(b => b.QuerMas) + Bars.Max(b => b.QuerMas + b.Len)) / 2.0;
            return (int)Bars.Max(b => Math.Abs(b.QuerMas + b.Len / 2.0 - mid));
        }

        public void SetLastIndexes()
        {
            for (int i = 0; i < SubCarps.Count; i++)
                SubCarps[i].lastBar = i + 1 < SubCarps.Count ? SubCarps[i + 1].firstBar : Bars.Count;
        }

        /// <summary>
        /// The pxml tag of value j of address i: GenericOrderInfo02 to GenericOrderInfo17.
        /// </summary>
        public string GetGenInfoLabel(int i, int j, ref CAddress adr)
        {
            adr = alleAddr[i];
            return "GenericOrderInfo" + (2 + 4 * i + j).ToString("00");
        }

        void ReadDone(string path, bool pxml)
        {
            Bars = Bars.OrderBy(b => b.Offset).ToList();
            OrigPath = namePath = path;
            Ispxml = pxml;
            Lfdnr = PosInt();
            Recalc_Wi_Le();
        }

        /// <summary>
        /// Reads a tec file: "$n value" header lines, "; " comments and one bar a line (see
        /// Stab3d.ReadTec). False when the file cannot be read or holds a line of another kind.
        /// </summary>
        public bool ReadTec(string path)
        {
            bool hasNr = false;
            try
            {
                foreach (string raw in path.GetFileLines())
                {
                    string line = raw.TrimStart();
                    if (line.Trim().Length == 0 || line[0] == ';')
                        continue;
                    if (line[0] == '$')
                    {
                        int n;
                        int space = line.IndexOf(' ');
                        string value = space < 0 ? "" : line.Substring(space + 1);
                        if (!int.TryParse(space < 0 ? line.Substring(1) : line.Substring(1, space - 1), out n) || !ReadTecItem(n, value))
                            return false;
                        hasNr |= n == 1;
                        continue;
                    }
                    Stab3d bar = new Stab3d();
                    if (!bar.ReadTec(line))
                        return false;
                    Bars.Add(bar);
                }
            }
            catch (Exception)
            {
                return false;
            }
            if (!hasNr)
                Nr = Path.GetFileNameWithoutExtension(path);
            ReadDone(path, false);
            return true;
        }

        bool ReadTecItem(int n, string value)
        {
            switch (n)
            {
                case 1: Nr = value; return true;
                case 2: BtData.ProjNr = value; return true;
                case 3: BtData.ProjBez = value; return true;
                case 4: BtData.Proj = value; return true;
                case 5: return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out BtData.Thickness);
                case 6: return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out BtData.HkoteOK);
                case 7: MelmerenType = value; return true;
                case 8: return int.TryParse(value, out BandOffset_tec);
            }
            // $10 to $17 address 0, ... $40 to $47 address 3, in the order CAddress.WriteTec writes.
            int a = n / 10 - 1, field = n % 10;
            if (a < 0 || a > 3 || field > 7)
                return false;
            CAddress adr = alleAddr[a];
            switch (field)
            {
                case 0: adr.Name1 = value; break;
                case 1: adr.Name2 = value; break;
                case 2: adr.Strasse = value; break;
                case 3: adr.SetPlzAndOrt(value); break;
                case 4: adr.Land = value; break;
                case 5: adr.Tel = value; break;
                case 6: adr.Fax = value; break;
                case 7: adr.Mail = value; break;
            }
            return true;
        }

        /// <summary>
        /// Reads a pxml file as WritePXML writes it; false when it cannot be read.
        /// </summary>
        public bool ReadXml(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNode order = doc.FindNodeB("Order", 0, false);
                XmlNode product = doc.FindNodeB("Product", 0, false);
                if (order == null || product == null)
                    return false;
                BtData.ProjNr = order.InnerTxt("OrderNo");
                BtData.Component_pxml = order.InnerTxt("Component");
                BtData.DwgAuthor_pxml = order.InnerTxt("DrawingAuthor");
                BtData.DwgNr_pxml = order.InnerTxt("DrawingNo");
                BtData.ProjBez = order.InnerTxt("GenericOrderInfo01");
                for (int i = 0; i < 4; i++)
                {
                    CAddress adr = null;
                    for (int j = 0; j < 4; j++)
                    {
                        string label = GetGenInfoLabel(i, j, ref adr);
                        adr.SetIndexedValue(order.InnerTxt(label), j);
                    }
                    adr.PLZAndOrt = (adr.PLZ + " " + adr.Ort).Trim();
                }
                BtData.AppName = order.InnerTxt("ApplicationName");
                BtData.AppVer = order.InnerTxt("ApplicationVersion");
                BtData.AppGuid = order.InnerTxt("ApplicationGUID");
                Nr = product.InnerTxt("ElementNo");
                string thickness = product.InnerTxt("TotalThickness");
                if (thickness != "" && !double.TryParse(thickness, NumberStyles.Float, CultureInfo.InvariantCulture, out BtData.Thickness))
                    return false;
                MelmerenType = product.InnerTxt("ProductType");
                foreach (XmlNode steel in product.NodeListB("Steel").Cast<XmlNode>().Where(s => s.Str("Type") == "mesh").ToList())
                    foreach (XmlNode barnode in steel.NodeListB("Bar").Cast<XmlNode>().ToList())
                    {
                        Stab3d bar = new Stab3d();
                        bar.ReadXml(barnode);
                        Bars.Add(bar);
                    }
                foreach (XmlNode outline in product.NodeListB("Outline").Cast<XmlNode>().Where(o => o.Str("Type") == "mountpart").ToList())
                {
                    BandData band = new BandData();
                    band.ReadXml(outline);
                    bands.Add(band);
                }
            }
            catch (Exception)
            {
                return false;
            }
            if (bands.Count != 0)
                BandOffset_pxml = bands.Min(b => b.Offset);
            ReadDone(path, true);
            return true;
        }

        /// <summary>
        /// Reads a .pxml (or .xml) or a tec file and completes the carpet with its bands and
        /// weight.
        /// </summary>
        public bool ReadXMLorTEC(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            bool read = ext == ".pxml" || ext == ".xml" ? ReadXml(path) : ReadTec(path);
            if (!read)
                return MsgBox.ShowFErr("Datei '{0}' kann nicht gelesen werden!", path);
            if (!Ispxml)
            {
                BuildTecBands();
                CalcOtherBandOffset();
            }
            RecalcBands(false);
            Weight = BarMass + BandMass_pxml + SpiralMass_pxml;
            return true;
        }

        static void SetText(XmlNode parent, string name, string value)
        {
            parent.FindNodeB(name, 0, false).InnerText = value ?? "";
        }

        /// <summary>
        /// Writes the pxml file: MelmeRen.DateiSchreibe's header with the carpet's values in its
        /// placeholders, then the product's bars and bands.
        /// </summary>
        public bool WritePXML(string path)
        {
            if (!MelmeRen.DateiSchreibe(path, this))
                return false;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            string ns = doc.DocumentElement.NamespaceURI;
            XmlNode order = doc.FindNodeB("Order", 0, false);
            SetText(order, "OrderNo", BtData.ProjNr);
            SetText(order, "Component", BtData.Component_pxml);
            SetText(order, "DrawingAuthor", BtData.DwgAuthor_pxml);
            SetText(order, "DrawingNo", BtData.DwgNr_pxml);
            SetText(order, "ApplicationName", BtData.AppName);
            SetText(order, "ApplicationVersion", BtData.AppVer);
            SetText(order, "ApplicationGUID", BtData.AppGuid);
            XmlNode product = doc.FindNodeB("Product", 0, false);
            SetText(product, "ElementNo", Nr);
            SetText(product, "TotalThickness", BtData.Thickness.ToString(CultureInfo.InvariantCulture));
            product.AddNode("ProductType", MelmerenType, ns);
            XmlElement slab = product.AddNode("Slab", null, ns);
            XmlElement steel = slab.AddNode("Steel", null, ns);
            steel.AddAttrib("Type", "mesh");
            foreach (Stab3d bar in Bars)
                bar.WriteXml(steel, this);
            for (int i = 0; i < bands.Count; i++)
                bands[i].WriteXml(slab, i + 1, this);
            doc.Save(path);
            return true;
        }

        void WriteTec(string path)
        {
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.GetEncoding(1252)))
            {
                sw.WriteLine("; {0}", Path.GetFileName(path));
                sw.WriteLine("$1 {0}", Nr);
                sw.WriteLine("$2 {0}", BtData.ProjNr);
                sw.WriteLine("$3 {0}", BtData.ProjBez);
                sw.WriteLine("$4 {0}", BtData.Proj);
                sw.WriteLine("$5 {0}", BtData.Thickness.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("$6 {0}", BtData.HkoteOK.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("$7 {0}", MelmerenType);
                sw.WriteLine("$8 {0}", BandOffset_tec);
                for (int i = 0; i < alleAddr.Count; i++)
                    alleAddr[i].WriteTec(sw, "Adresse " + (i + 1), 10 * (i + 1));
                sw.WriteLine("; QuerMas Offset Len Ds Pos");
                foreach (Stab3d bar in Bars)
                    sw.WriteLine("{0} {1} {2} {3} {4}", bar.QuerMas, bar.Offset, bar.Len, bar.Ds, bar.Pos);
            }
        }

        /// <summary>
        /// The RED output file: in MultiCarpet's output folder when one is set, else in Red beside
        /// the file the carpet is named after; that file's name with postfix before its extension.
        /// </summary>
        public string GetRedFilewPath(string postfix, bool createdir)
        {
            string dir = MultiCarpet.GetOutputDir();
            if (dir == "")
                dir = Path.GetDirectoryName(namePath) + "\\Red";
            if (createdir)
                Util.EnsureFolder(dir);
            return dir + "\\" + Path.GetFileNameWithoutExtension(namePath) + postfix + Path.GetExtension(namePath);
        }

        /// <summary>
        /// Writes the carpet in its own format to its RED file and returns the path; a combined
        /// carpet is of type RED.
        /// </summary>
        public string WriteAsRed(string postfix)
        {
            string path = GetRedFilewPath(postfix, true);
            if (SubCarps.Count != 0)
                MelmerenType = "RED";
            if (Ispxml)
                WritePXML(path);
            else
                WriteTec(path);
            return path;
        }
    }
}
