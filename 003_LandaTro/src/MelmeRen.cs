/*
 * Writes an XML order file with a fixed element layout. Every element is created in one namespace
 * and appended in the order it is built. The file holds document version info, an Order block
 * filled partly from fixed text and partly from the carpet object's project and address data, and
 * a nested Product block. It is saved to the given path. A small helper also reads a number from
 * the first matching child node of a list.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace LandaTro
{
    public class MelmeRen
    {
        /// <summary>
        /// Scans the list in order and uses only the first node whose Name equals key. Its
        /// InnerText goes to TParsedbl with 0.0 as the second argument. succ reports only whether
        /// such a node was found, not whether its text was a valid number.
        /// </summary>
        static double GetDblValfromList(XmlNodeList ChildNodes, string key, out bool succ)
        {
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                XmlNode node = ChildNodes.Item(i);
                if(node.Name==key)
                {
                    succ = true;
                    return XMLExt.XmlExt.TParsedbl(node.InnerText, 0.0);
                }
            }
            // No node matched, so 0.0 is returned with succ false. The caller can tell this apart
            // from a stored zero.
            succ = false;
            return 0.0;

        }


        public static bool DateiSchreibe(string pxmlFile,Carpet cp)
        {

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                string pxml_namespace = "http://progress-m.com/ProgressXML/Version1";
                string prnr = "prNr";
                string btnr = "btNr";

                // A new document has no root yet, so DocumentElement is null. InsertBefore with a
                // null reference places the declaration as the first child, ahead of the root that
                // is appended next.
                XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", Encoding.UTF8.BodyName, null);
                XmlElement root = xmlDoc.DocumentElement;
                xmlDoc.InsertBefore(xmldecl, root);

                // Every element uses an empty prefix and the same namespace URI, so the saved file
                // declares it once as the default namespace on the root.
                XmlNode rootNode = xmlDoc.CreateElement(string.Empty, "PXML_Document", pxml_namespace);
                xmlDoc.AppendChild(rootNode);

                XmlElement docinfoNode = xmlDoc.CreateElement(string.Empty, "DocInfo", pxml_namespace);
                XmlNode someNode = xmlDoc.CreateElement(string.Empty, "MajorVersion", pxml_namespace);
                someNode.InnerText = "1";
                docinfoNode.AppendChild(someNode);
                someNode = xmlDoc.CreateElement(string.Empty, "MinorVersion", pxml_namespace);
                someNode.InnerText = "3";
                docinfoNode.AppendChild(someNode);
                rootNode.AppendChild(docinfoNode);

                XmlElement orderNode = xmlDoc.CreateElement(string.Empty, "Order", pxml_namespace);
                XmlNode node;
                node = xmlDoc.CreateElement(string.Empty, "OrderNo", pxml_namespace);
                node.InnerText = prnr;
                orderNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "Component", pxml_namespace);
                node.InnerText = "Bauteilbezeichnung";
                orderNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "DrawingDate", pxml_namespace);
                // Today's date is written as day.month.year, for example 05.03.2024.
                node.InnerText = DateTime.Today.ToString("dd.MM.yyyy");
                orderNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "DrawingAuthor", pxml_namespace);
                node.InnerText = "Drawingauthor";
                orderNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "DrawingNo", pxml_namespace);
                node.InnerText = btnr;
                orderNode.AppendChild(node);

                string gstr = "GenericOrderInfo";
                node = xmlDoc.CreateElement(string.Empty, gstr+"01", pxml_namespace);
                node.InnerText = cp.BtData.ProjBez;
                orderNode.AppendChild(node);

                CAddress adr;
                // Four outer passes of four inner steps each give 16 elements. adr is reset at the
                // start of each outer pass and passed by reference, so GetGenInfoLabel can supply
                // the address object. Its value at index j is then written under the label that
                // was returned.
                for (int i=0;i<4;i++)
                {
                    adr = null;
                    for (int j=0;j<4;j++)
                    {

                        string lab = cp.GetGenInfoLabel(i, j, ref adr);
                        node = xmlDoc.CreateElement(string.Empty, lab, pxml_namespace);
                        node.InnerText = adr.GetIndexedValue(j);
                        orderNode.AppendChild(node);

                    }
                }
                node = xmlDoc.CreateElement(string.Empty, "ApplicationName", pxml_namespace);
                node.InnerText = "BAMCAD";
                orderNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "ApplicationVersion", pxml_namespace);
                node.InnerText = "2.36";
                orderNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "ApplicationGUID", pxml_namespace);
                node.InnerText = "BAMCAD 2.36";
                orderNode.AppendChild(node);
                


                // The Product block gets its three children first. It is appended as the last
                // child of Order, after all the order fields.
                XmlElement productNode = xmlDoc.CreateElement(string.Empty, "Product", pxml_namespace);
                XmlNode elementNode;
                elementNode = xmlDoc.CreateElement(string.Empty, "ElementNo", pxml_namespace);
                elementNode.InnerText = "LFNR";
                productNode.AppendChild(elementNode);
                elementNode = xmlDoc.CreateElement(string.Empty, "TotalThickness", pxml_namespace);
                elementNode.InnerText = "BTDICKE";
                productNode.AppendChild(elementNode);
                elementNode = xmlDoc.CreateElement(string.Empty, "PieceCount", pxml_namespace);
                elementNode.InnerText = "1";
                productNode.AppendChild(elementNode);

                orderNode.AppendChild(productNode);

                // Order is attached to the root only once it is complete.
                rootNode.AppendChild(orderNode);

                // Save writes to pxmlFile and replaces an existing file of that name.
                xmlDoc.Save(pxmlFile);
            }
            catch(Exception ex)
            {
                // Any failure while building or saving, including a bad element name or an I/O
                // error, is shown to the user. The method then returns false and does not rethrow.
                MessageBox.Show("Error saving " + pxmlFile + " " + ex.Message);
                return false;
            }
            return true;
        }


    }
}
