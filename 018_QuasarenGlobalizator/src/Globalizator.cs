/*
 * Maps Windows Forms control text and string fields onto entries of the shared Save.translation
 * object, using dotted keys built from a prefix, type names, control names and field names. Run
 * lists the .nlang files in the Lang folder and deserializes the file for the stored language
 * prefix; until it runs, lookups go to the empty Translation created in Save. Each translate
 * method reads a current text, passes it with its key to GetText and writes the result back. Stop
 * serializes Save.translation back to its language file.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Quasaren.Globalizator.Controls;

namespace Quasaren.Globalizator
{
    public static class Globalizator
    {
        /// <summary>
        /// Automatic, initial translation of application
        /// </summary>        
        public static void Run()
        {
            // Fills Save.translations with one entry per .nlang file in Lang, keyed by the path
            // without its extension; a missing Lang folder makes Directory.GetFiles throw.
            Save.GetFiles();
            // Reads the prefix from the config lang file or the old select.txt, writing "en" when
            // neither exists, then deserializes Lang\<prefix>.nlang; a missing or unreadable file
            // is ignored and the previous translation stays.
            Save.LoadTranslation();
        }

        /// <summary>
        /// Automatic translations 
        /// </summary>
        public static void Stop()
        {
            // Writes only when the config lang file exists and its text, with line breaks removed,
            // equals the Lang of the loaded translation; errors are swallowed.
            Save.SaveTranslation();
        }

        

        #region TranslateStrings
        

        /// <summary>Selection "boring strings" by convention</summary>
        /// <remarks>For Using for registers StaticString</remarks>
        [Obsolete]
        public static void TranslateStrings(object obj, String przedrostek = "")
        {
            
            string prz = "";

            // An empty prefix adds no leading dot: prefix "Main", type Form1 and field text_ok
            // give the key "Main.Form1.text_ok", while no prefix gives "Form1.text_ok".
            if (przedrostek != "")
                prz = przedrostek + ".";
            

            Type obiekt = obj.GetType();

            string nazwa = "";
            // These are the instance fields of the runtime type, public and private; private
            // fields declared in base classes are not returned by GetFields.
            FieldInfo[] pola = obiekt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            // selekcja pol - w tym wypadku string zaczynajacych sie "text_"
            if (pola.Length > 0 )
            {
                foreach (FieldInfo pole in pola)
                {
                    // Matches "text_" anywhere in the name, not only at the start; each matched
                    // field must hold a string, or the cast throws.
                    if (pole.Name.Contains("text_"))
                    {
                        string tekst = "";

                        tekst = (String)obiekt.InvokeMember( pole.Name.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField, null, obj, null);

                        // The field's current text goes to GetText as the default for the key, and
                        // whatever GetText returns replaces the field.
                        nazwa = Save.translation.GetText( prz + obiekt.Name.ToString() + "." + pole.Name, tekst, true);

                        obiekt.InvokeMember( pole.Name.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField, null, obj, new object[] { nazwa });
                    }
                }
            }
        }

        /// <summary>Selection "boring strings" by convention</summary>
        /// <remarks>For Using for registers StaticString</remarks>
        public static void TranslateStaticStrings(Type typ, string przedrostek)
        {
            string prz = "";

            if (przedrostek != "")
                prz = przedrostek + ".";

            string nazwa = "";
            FieldInfo[] pola = typ.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            // selekcja pol - w tym wypadku string zaczynajacych sie "text_"
            if (pola.Length > 0 )
            {
                foreach (FieldInfo pole in pola)
                {
                    if (pole.Name.Contains("text_"))
                    {
                        string tekst = "";

                        // Static fields are read without a target object, so null is passed.
                        tekst = (String)typ.InvokeMember( pole.Name.ToString(), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField, null, null, null);

                        nazwa = Save.translation.GetText( prz + typ.Name.ToString() + "." + pole.Name, tekst, true);

                        typ.InvokeMember( pole.Name.ToString(), BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField, null, null, new object[] { nazwa });
                    }
                }
            }
        }
        #endregion


        #region TranslateControls

        public static void TranslateControlsNoRecurency(Control ctrl )
        {
            TranslateControlsNoRecurency(ctrl, "");
        }
        /// <summary>
        /// Translate all control on form by convention (name only frist level)
        /// </summary>
        private static int TranslateControlsNoRecurency(Control ctrl, string name)
        {
            int sum = 0;
            string nazwa = "";

            if (name == "")
                nazwa = ctrl.Name.ToString();
            else
                nazwa = name;

            // The root's text is replaced by the lookup result even when that result is empty,
            // unlike its children.
            ctrl.Text = Save.translation.GetText(nazwa, ctrl.Text, false);

            foreach (Control subctrl in ctrl.Controls)
            {
                // Children implementing ISkipTranslation keep their text.
                if (!(subctrl is ISkipTranslation))
                {
                    // A child key is the parent key plus the child's Name, e.g. "Form1.button1";
                    // only direct children are visited here.
                    string subnazwa = nazwa + "." + subctrl.Name.ToString();
                    string stt = Save.translation.GetText(subnazwa, subctrl.Text, false);
                    // An empty lookup result leaves the child's current text.
                    if (stt != "")
                        subctrl.Text = stt;

                    
                }
            }
            return sum;
        }

        [Obsolete("Add new translations using StaticTexts")]
        public static void TranslateControls(Control ctrl)
        {
            TranslateControls(ctrl, "");
        }

        /// <summary>
        /// Translate all control on form by convention
        /// </summary>
        /// <remarks>use as upper class for main Form</remarks>
        /// <returns>count translate</returns>
        private static int TranslateControls(Control ctrl, string name)
        {
            int sum = 0;
            string nazwa = "";

            if (name == "")
                nazwa = ctrl.Name.ToString();
            else
                nazwa = name;

            ctrl.Text = Save.translation.GetText(nazwa, ctrl.Text, false);

            foreach (Control subctrl in ctrl.Controls)
            {
                // A skipped child's whole subtree is left untranslated, because recursion happens
                // only inside this branch.
                if (!(subctrl is ISkipTranslation))
                {
                    string subnazwa = nazwa + "." + subctrl.Name.ToString();
                    string stt = Save.translation.GetText(subnazwa, subctrl.Text, false);
                    if (stt != "")
                        subctrl.Text = stt;

                    // The recursive call passes subnazwa as the child's key, so keys nest, e.g.
                    // "Form1.panel1.button1", and the child's own text is looked up again as the
                    // root of that call.
                    if (subctrl.Controls.Count > 0)
                        sum += TranslateControls(subctrl, subnazwa);
                }
            }
            return sum;
        }

        #endregion


    }
}
