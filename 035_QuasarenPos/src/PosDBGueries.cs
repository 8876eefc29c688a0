/*
 * Builds SQL WHERE-clause fragments from filter text typed by the user. Each builder returns an
 * empty string for null or empty text, and otherwise a fragment starting with " and" that can be
 * appended to a query. Text filters use case-insensitive LIKE matching with single quotes doubled.
 * The numeric filter first checks the characters with IsSyntax_skladniator_liczbowyIsOK. It
 * accepts a range "a|b", a list "a;b;c" or a single value, and shows a message box when the syntax
 * is rejected.
 */
using Quasaren.Common.Static;
using Quasaren.Forms.NBase_GUI.Forms;
using System.Linq;


namespace Quasaren.Pos
{
    public static class PosDBGueries {
        public static string CretaPartSQLrequest_WithExpression(string param_name, string text) {
            if (string.IsNullOrEmpty(text)) {
                return "";
            }


            // A '*' becomes the SQL '%' wildcard, so "AB*" matches a prefix. Text without '*' is
            // wrapped in '%' for a contains match, so "ab" gives " and ( upper(col) like '%AB%' )
            // ".
            if (text.Contains('*')) text = text.Replace("*", "%"); else text = "%" + text + "%";
            return " and ( upper(" + param_name + ") like '" + text.ToUpper().Replace("'", "''") + "' ) ";
        }
        public static string SkladniatorNapisowy(string param_name, string text) {
            if (string.IsNullOrEmpty(text)) {
                return "";
            }

            // Each ';'-separated part becomes an OR'ed contains match inside one bracket. For
            // example, "a;b" yields " and ( upper(col) like '%A%'  or upper(col) like '%B%' ) ".
            string[] parts = text.Split(';');
            bool frist = true;
            string output = "";
            foreach (string part in parts) {
                if (frist) output += " and ( upper(" + param_name + ") like '%" + part.ToUpper().Replace("'", "''") + "%' ";
                else output += " or upper(" + param_name + ") like '%" + part.ToUpper().Replace("'", "''") + "%' ";
                frist = false;
            }
            output += ") ";
            return (output != null) ? output : "";
        }
        public static string SkladniatorLiczbowy(string param_name, string text) {
            if (string.IsNullOrEmpty(text)) {
                return "";
            }
            // Any character other than digits and "|;,.-" shows the syntax error and yields no
            // filter.
            if (!IsSyntax_skladniator_liczbowyIsOK(text)) { NMessageBox.ShowF(StaticTexts.text_PosMessageBoxSyntaxError); return ""; }
            try {
                if (text.Length > 0) {
                    if (text.Contains('|') && !text.Contains(';')) {
                        string[] parts = text.Split('|');
                        // "1|5" gives " and col >=1 and col <= 5". The comma replacement turns a
                        // decimal comma into a dot, so "1,5" becomes 1.5 in SQL.
                        if (parts.Count() == 2 && parts[0].Length > 0 && parts[1].Length > 0) {
                            string output = " " + param_name + " >=" + parts[0] + " and " + param_name + " <= " + parts[1];
                            return " and" + output.Replace(',', '.');
                        }
                    }

                    if (!text.Contains('|') && text.Contains(';')) {
                        string[] parts = text.Split(';');
                        string output = " (";
                        foreach (string part in parts) {
                            if (part.Length > 0) {
                                output += param_name + " =" + part + " or ";
                            }
                        }
                        // Trims the trailing " or ". For example, "1;2" gives " and (col =1 or col
                        // =2)". If every part is empty, output stays " (" and nothing is returned.
                        if (output.Length > 4) {
                            output = output.Remove(output.Length - 4, 4);//removinf last OR
                            return " and" + output.Replace(',', '.') + ")";
                        }
                    }

                    if (!text.Contains('|') && !text.Contains(';'))//only one value
                    {
                        if (text.Length > 0) {
                            string output = " " + param_name + " =" + text;
                            return " and" + output.Replace(',', '.');
                        }
                    }

                    // Text with both '|' and ';' matches no branch above, so it reports an error
                    // and falls through to "".
                    if (text.Contains('|') && text.Contains(';')) {
                        NMessageBox.ShowF(StaticTexts.text_PosMessageBoxSyntaxError);
                    }
                }
            } catch { }

            return "";
        }

        public static bool IsSyntax_skladniator_liczbowyIsOK(string str) {
            foreach (char a in str.ToCharArray()) {
                if (a < '0' || a> '9')
                    if (a != '|')
                        if (a != ';')
                            if (a != ',')
                                if (a != '.')
                                    if (a != '-')
                                        return false;

            }
            return true;
        }
    }
}
