/*
 * Holds one address as public string fields and moves it between forms. It can write the address
 * as numbered "$n value" lines to a stream, read and set four of its fields by index, split a
 * combined postcode-and-town string into its parts, and compare two addresses field by field. The
 * constructor calls Reset, so every field starts as an empty string, not null.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace LandaTro
{
    public class CAddress
    {
        public string Name1;
        public string Name2;
        public string Strasse;
        public string PLZAndOrt;
        public string PLZ;
        public string Ort;
        public string Land;
        public string Tel;
        public string Fax;
        public string Mail;




        public CAddress()
        {
            Reset();
        }

        /// <summary>
        /// Clears all ten fields to empty strings, including PLZ and Ort.
        /// </summary>
        public void Reset()
        {
            Name1 = "";
            Name2 = "";
            Strasse = "";
            PLZAndOrt = "";
            Land = "";
            Tel = "";
            Fax = "";
            Mail = "";
            PLZ = "";
            Ort = "";
        }


        /// <summary>
        /// Writes a "; comment:" header, then eight lines numbered from baseind upward in a fixed
        /// field order. For example, baseind 100 gives "$100 Name1" through "$107 Mail". PLZ and
        /// Ort are not written; only PLZAndOrt is, so reordering these lines renumbers the fields.
        /// </summary>
        public void WriteTec(
           StreamWriter sw, string comment, int baseind)
        {
            sw.WriteLine("; {0}:", comment);
            int c = 0; // make numbers continuous
            sw.WriteLine("${0} {1}", baseind + c++, Name1);
            sw.WriteLine("${0} {1}", baseind + c++, Name2);
            sw.WriteLine("${0} {1}", baseind + c++, Strasse);
            sw.WriteLine("${0} {1}", baseind + c++, PLZAndOrt);
            sw.WriteLine("${0} {1}", baseind + c++, Land);
            sw.WriteLine("${0} {1}", baseind + c++, Tel);
            sw.WriteLine("${0} {1}", baseind + c++, Fax);
            sw.WriteLine("${0} {1}", baseind + c++, Mail);
        }

        /// <summary>
        /// Indexes 0 to 3 map to Name1, Strasse, PLZ and Ort, the same mapping SetIndexedValue
        /// uses. Any other index returns an error text instead of throwing.
        /// </summary>
        public string GetIndexedValue(int i)
        {
            if (i == 0)
                return Name1;
            else if (i == 1)
                return Strasse;
            else if (i == 2)
                return PLZ;
            else if (i == 3)
                return Ort;
            return "Wrongval in GetIndexedValue()";
        }

        /// <summary>
        /// An index outside 0 to 3 shows a message box and leaves every field unchanged.
        /// </summary>
        public void SetIndexedValue(string val, int i)
        {
            if (i == 0)
                Name1 = val;
            else if (i == 1)
                Strasse = val;
            else if (i == 2)
                PLZ = val;
            else if (i == 3)
                Ort = val;
            else
                MessageBox.Show("Wrong index in Setindexedvalue");
        }


        /// <summary>
        /// Splits on single spaces. "12345 Some Town" gives PLZ "12345" and Ort "Some Town " with a
        /// trailing space. A string with no space leaves PLZ and Ort as they were.
        /// </summary>
        public void SetPlzAndOrt(String plzando)
        {
            PLZAndOrt = plzando;
            String[] pt = plzando.Split(' ');
            int len = pt.Length;
            if (len > 2) // Join all but first parts to ort
            {
                PLZ = pt[0];
                Ort = "";
                for (int i = 1; i < len; i++)
                    Ort += pt[i] + " ";
            }
            if (pt.Length == 2)
            {
                PLZ = pt[0];
                Ort = pt[1];
            }
            // PLZAndOrt ist der Wahre Wert
        }



        /// <summary>
        /// Returns at the first differing field with ShowFErr's result. When differenttypes is set,
        /// PLZ and Ort are skipped, but PLZAndOrt is still compared.
        /// </summary>
        public bool Compare(CAddress other, bool differenttypes)
        {
            if (Name1 != other.Name1)
                return EvvaLio.MsgBox.ShowFErr("Addr Name1 difference");
            if (Name2 != other.Name2)
                return EvvaLio.MsgBox.ShowFErr("Addr Name2 difference");
            if (Strasse != other.Strasse)
                return EvvaLio.MsgBox.ShowFErr("Addr Strasse difference");
            if (!differenttypes)
                if (PLZ != other.PLZ)
                    return EvvaLio.MsgBox.ShowFErr("Addr PLZ difference");
            if (!differenttypes)
                if (Ort != other.Ort)
                    return EvvaLio.MsgBox.ShowFErr("Addr Ort difference");
            if (PLZAndOrt != other.PLZAndOrt)
                return EvvaLio.MsgBox.ShowFErr("Addr PLZAndOrt difference");
            if (Land != other.Land)
                return EvvaLio.MsgBox.ShowFErr("Addr Land difference");
            if (Tel != other.Tel)
                return EvvaLio.MsgBox.ShowFErr("Addr Tel difference");
            if (Fax != other.Fax)
                return EvvaLio.MsgBox.ShowFErr("Addr Fax difference");
            if (Mail != other.Mail)
                return EvvaLio.MsgBox.ShowFErr("Addr Mail difference");
            return true;
        }



    } // Class Address
} // Namespace LandaTro
