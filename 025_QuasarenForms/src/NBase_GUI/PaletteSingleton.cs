/*
 * Provides one shared PaletteSingleton whose ColorPalette callers read colors from. The first read
 * of Instance calls Load, which asks Load_palette to deserialize the whole object from an XML file
 * under the program's Layout folder. If the file is absent or reading fails in any way, Load
 * builds a new instance and fills all forty color slots with built-in defaults. Later reads return
 * that same object, so changes to its palette are seen by every caller. The Save_palette overloads
 * write an object with XmlSerializer either to the Layout path named after the type or to a given
 * file name, and LayoutPath computes that folder and creates it when missing.
 */
namespace Quasaren.Forms.NBase_GUI
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    //----------------------------------------------------------------
    // Class  PaletteSingleton
    //
    /// <summary>Klasa przechowująca ustawienia koloru</summary>
    //----------------------------------------------------------------
    public class PaletteSingleton
    {
        #region P U B L I C

        /// <summary>
        /// PaletteSingleton
        /// </summary>
        public static PaletteSingleton Instance
        {
            // Load runs on the first access only. It never returns null, because a failed read
            // falls back to a freshly built instance, so every later read skips the file.
            get
            {
                // Once set, singleton is never reset here, so the palette file is read at most
                // once per process and edits made to it afterwards are not picked up.
                if (singleton == null)
                    singleton = Load();

                return singleton;
            }
        }

        /// <summary>
        /// Indywidualne kolory
        /// </summary>
        public ColorPalette LColor
        {
            // Creates an all-zero palette when lColor is null, which happens when a loaded file
            // has no lColor element. The new palette is kept, so later calls return the same
            // object.
            get
            {
                if (lColor == null)
                    lColor = new ColorPalette();

                return lColor;
            }
        }

        #endregion

        #region P R I V A T E

        /// <summary>
        /// Stays null until the first read of Instance, and from then on holds the object that
        /// every caller shares.
        /// </summary>
        private static PaletteSingleton singleton; 

        /// <summary> Indywidualne kolory </summary>
        public ColorPalette lColor;


        private static PaletteSingleton Load()
        {
            // Example: with no file, or a file that fails to parse, retVal is null here and the
            // defaults below are used. A file that parses is used as it is, and any slot missing
            // from it stays at 0, 0, 0, 0 rather than taking a default.
            PaletteSingleton retVal = Load_palette<PaletteSingleton>();

            if (retVal == null)
            {
                // LColor creates the palette on first use. Each line below writes one component
                // through a getter into the live Argb, so no setter copy is involved.
                retVal = new PaletteSingleton();

                // BIAŁY
                retVal.LColor.Color1.a = 255;
                retVal.LColor.Color1.r = 255; // 255
                retVal.LColor.Color1.g = 255; // 255
                retVal.LColor.Color1.b = 255; // 255

                // OJ
                retVal.LColor.Color2.a = 255;
                retVal.LColor.Color2.r = 215; // 215
                retVal.LColor.Color2.g = 215; // 215
                retVal.LColor.Color2.b = 215; // 215

                // Czarny
                retVal.LColor.Color3.a = 255;
                retVal.LColor.Color3.r = 50;
                retVal.LColor.Color3.g = 50;
                retVal.LColor.Color3.b = 50;

                // BIAŁY
                retVal.LColor.Color4.a = 255;
                retVal.LColor.Color4.r = 255; // 255
                retVal.LColor.Color4.g = 255; // 255
                retVal.LColor.Color4.b = 255; // 255
                
                // CZARNY
                retVal.LColor.Color5.a = 255;
                retVal.LColor.Color5.r = 0; // 0
                retVal.LColor.Color5.g = 0; // 0
                retVal.LColor.Color5.b = 0; // 0

                // POMARAŃCZOWY
                retVal.LColor.Color6.a = 255;
                retVal.LColor.Color6.r = 210; // 210
                retVal.LColor.Color6.g = 122; // 122
                retVal.LColor.Color6.b = 0;   // 0

                // Widget background color
                retVal.LColor.Color7.a = 255;
                retVal.LColor.Color7.r = 40; // 40
                retVal.LColor.Color7.g = 40; // 40
                retVal.LColor.Color7.b = 40; // 40

                // Aplication header background color
                retVal.LColor.Color8.a = 255;
                retVal.LColor.Color8.r = 65;  // 65
                retVal.LColor.Color8.g = 65;  // 65
                retVal.LColor.Color8.b = 65;  // 65

                // Search background color
                retVal.LColor.Color9.a = 255;
                retVal.LColor.Color9.r = 80;  // 80 
                retVal.LColor.Color9.g = 80;  // 80
                retVal.LColor.Color9.b = 80;  // 80
                                              
                // Label background color
                retVal.LColor.Color10.a = 255;
                retVal.LColor.Color10.r = 76;
                retVal.LColor.Color10.g = 76;
                retVal.LColor.Color10.b = 76;
                                              
                // INACTIVE FONT button font color
                retVal.LColor.Color11.a = 255;
                retVal.LColor.Color11.r = 150;
                retVal.LColor.Color11.g = 150;
                retVal.LColor.Color11.b = 150;
                                              
                // DISABLE FONT button font color
                retVal.LColor.Color12.a = 255;
                retVal.LColor.Color12.r = 100;
                retVal.LColor.Color12.g = 100;
                retVal.LColor.Color12.b = 100;

                // SELECT FONT button font color
                retVal.LColor.Color13.a = 255;
                retVal.LColor.Color13.r = 230;
                retVal.LColor.Color13.g = 230;
                retVal.LColor.Color13.b = 230;

                // highlightConfigBox color
                retVal.LColor.Color14.a = 255;
                retVal.LColor.Color14.r = 200;
                retVal.LColor.Color14.g = 200;
                retVal.LColor.Color14.b = 200;

                // AutoComboTextBox GRAY
                retVal.LColor.Color15.a = 255;
                retVal.LColor.Color15.r = 105;
                retVal.LColor.Color15.g = 105;
                retVal.LColor.Color15.b = 105;

                // AutoComboTextBox BACK GROUND
                retVal.LColor.Color16.a = 255;
                retVal.LColor.Color16.r = 128;
                retVal.LColor.Color16.g = 128;
                retVal.LColor.Color16.b = 128;
                
                // BUTTONS BACKGROUND
                retVal.LColor.Color17.a = 255;
                retVal.LColor.Color17.r = 105;
                retVal.LColor.Color17.g = 105;
                retVal.LColor.Color17.b = 105;
                
                // CHOOSE_DRIVE TITLE BAR
                retVal.LColor.Color18.a = 255;
                retVal.LColor.Color18.r = 220;
                retVal.LColor.Color18.g = 220;
                retVal.LColor.Color18.b = 220;

                // Text color
                retVal.LColor.Color19.a = 255; // 255
                retVal.LColor.Color19.r = 192;
                retVal.LColor.Color19.g = 192;
                retVal.LColor.Color19.b = 192;
                
                // Text over color
                retVal.LColor.Color20.a = 255;

                retVal.LColor.Color20.r = 211;
                retVal.LColor.Color20.g = 211;
                retVal.LColor.Color20.b = 211;
                
                // FORM MENU BORDER
                retVal.LColor.Color21.a = 255;
                retVal.LColor.Color21.r = 0;
                retVal.LColor.Color21.g = 0;
                retVal.LColor.Color21.b = 0;
                
                // Widget HEADER COLOR
                retVal.LColor.Color22.a = 255; 
                retVal.LColor.Color22.r = 85;
                retVal.LColor.Color22.g = 85;
                retVal.LColor.Color22.b = 85;
                
                // Gps infromation background
                retVal.LColor.Color23.a = 255;
                retVal.LColor.Color23.r = 200;
                retVal.LColor.Color23.g = 200;
                retVal.LColor.Color23.b = 200;
                                              
                // POMARAŃCZOWY disabled
                retVal.LColor.Color24.a = 255;
                retVal.LColor.Color24.r = 242;
                retVal.LColor.Color24.g = 148;
                retVal.LColor.Color24.b = 0;
                                              
                // Przeźroczysty
                retVal.LColor.Color25.a = 255;
                retVal.LColor.Color25.r = 255;
                retVal.LColor.Color25.g = 255;
                retVal.LColor.Color25.b = 255;
                                              
                // Przeźroczysty LABEL
                retVal.LColor.Color26.a = 0;
                // Color26 is the only default with alpha 0; every other slot gets alpha 255.
                retVal.LColor.Color26.r = 0;
                retVal.LColor.Color26.g = 0;
                retVal.LColor.Color26.b = 0;

                // ZIELONY - Video drawing color
                retVal.LColor.Color27.a = 255;
                retVal.LColor.Color27.r = 0;
                retVal.LColor.Color27.g = 255;
                retVal.LColor.Color27.b = 0;

                // ZIELONY - VideoView drawing color
                retVal.LColor.Color28.a = 255;
                retVal.LColor.Color28.r = 0;
                retVal.LColor.Color28.g = 255;
                retVal.LColor.Color28.b = 0;

                // KOLOR TŁA STOPWATCHA
                retVal.LColor.Color29.a = 255;
                retVal.LColor.Color29.r = 190;
                retVal.LColor.Color29.g = 190;
                retVal.LColor.Color29.b = 190;

                // zmienne do panelu EventPanelConfigkolor
                retVal.LColor.Color30.a = 255;
                retVal.LColor.Color30.r = 192;
                retVal.LColor.Color30.g = 192;
                retVal.LColor.Color30.b = 192;

                // zmienne do panelu EventPanelConfigkolor
                retVal.LColor.Color31.a = 255;
                retVal.LColor.Color31.r = 230;
                retVal.LColor.Color31.g = 230;
                retVal.LColor.Color31.b = 230;

                // Aplication body background color
                retVal.LColor.Color32.a = 255;
                retVal.LColor.Color32.r = 65;  // 65
                retVal.LColor.Color32.g = 65;  // 65
                retVal.LColor.Color32.b = 65;  // 65

                // POMARAŃCZOWY przycisku Utrzymaj zaznaczenie
                retVal.LColor.Color33.a = 255;
                retVal.LColor.Color33.r = 210;
                retVal.LColor.Color33.g = 122;
                retVal.LColor.Color33.b = 0;

                // SzaryX
                retVal.LColor.Color34.a = 255;
                retVal.LColor.Color34.r = 107;
                retVal.LColor.Color34.g = 107;
                retVal.LColor.Color34.b = 107;

                // SzaryXX
                retVal.LColor.Color35.a = 255;
                retVal.LColor.Color35.r = 81;
                retVal.LColor.Color35.g = 81;
                retVal.LColor.Color35.b = 81;

                // SzaryY
                retVal.LColor.Color36.a = 255;
                retVal.LColor.Color36.r = 107;
                retVal.LColor.Color36.g = 107;
                retVal.LColor.Color36.b = 107;

                // SzaryYY
                retVal.LColor.Color37.a = 255;
                retVal.LColor.Color37.r = 81;
                retVal.LColor.Color37.g = 81;
                retVal.LColor.Color37.b = 81;

                // HierarchySelect Background color
                retVal.LColor.Color38.a = 255; // 255
                retVal.LColor.Color38.r = 70;
                retVal.LColor.Color38.g = 70;
                retVal.LColor.Color38.b = 70;

                // MenuGroup Drag background color
                retVal.LColor.Color39.a = 255; // 255
                retVal.LColor.Color39.r = 70;
                retVal.LColor.Color39.g = 70;
                retVal.LColor.Color39.b = 70;

                // ENABLED FONT button font color
                retVal.LColor.Color40.a = 255;
                retVal.LColor.Color40.r = 255;
                retVal.LColor.Color40.g = 242;
                retVal.LColor.Color40.b = 0;
            }

            // retVal is never null at this point: it is either the deserialized object or the
            // instance built above.
            return retVal;
        }

        //----------------------------------------------------------------
        // Function  Load_palette
        //
        /// <summary>Funkcja wczytuje paletę kolorów z pliku xml</summary>
        /// <returns> Wczytany z pliku obiekt </returns>
        //----------------------------------------------------------------
        private static T Load_palette<T>()
        {
            // The name comes from the type's full name, so for PaletteSingleton the file is
            // Layout\Quasaren.Forms.NBase_GUI.PaletteSingleton.xml under the program folder.
            // Renaming the class or its namespace changes that name, so an existing file would no
            // longer be found and the defaults would be used.
            return Load_palette<T>(LayoutPath + typeof(T).ToString() + ".xml");
        }

        //----------------------------------------------------------------
        // Function  Load_palette
        //
        /// <summary>
        ///     Funkcja wczytuje dane z pliku
        /// </summary>
        /// <typeparam name="T"> Typ pliku do wczytania </typeparam>
        /// <param name="fileName">Nazwa pliku do wczytania </param>
        /// <returns> Zawartość pliku </returns>
        //----------------------------------------------------------------
        private static T Load_palette<T>(string fileName)
        {
            // For the class types this is used with, default(T) is null, so a missing or
            // unreadable file yields null.
            T retVal = default(T);

            try
            {
                // A missing file is not an error; the method skips the read and returns the
                // default value.
                if (File.Exists(fileName))
                {
                    // A FileStream opened with only a mode requests read and write access. A file
                    // that can be read but not written therefore fails to open, the exception is
                    // swallowed below, and Load falls back to the defaults.
                    using (FileStream file = new FileStream(fileName, FileMode.Open))
                    {
                        // The serializer is built from T alone, so the file must match the element
                        // names that XmlSerializer derives from T, its members and their
                        // attributes.
                        XmlSerializer ser = new XmlSerializer(typeof(T));

                        retVal = (T)ser.Deserialize(file);
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Any failure ends in the empty catch, whether it comes from opening the file, a
            // malformed document or the cast, and the method then returns default(T).
            return retVal;
        }

        //----------------------------------------------------------------
        // Property  LayoutPath
        //
        /// <summary>Get; wyznacza ścieżkę do spakowanego pliku</summary>
        //----------------------------------------------------------------
        public static string LayoutPath
        {
            get
            {
                // BaseDirectory normally ends with a path separator, so this yields the program
                // folder followed by Layout and a trailing backslash. The trailing backslash lets
                // callers append a file name directly.
                string layoutPath = 
                    AppDomain.CurrentDomain.BaseDirectory + "Layout\\";
                        
                try
                {
                    // This check runs on every read of the property. A failure to create the
                    // folder is swallowed and the path is returned anyway, so a later file open in
                    // it fails instead.
                    if (!Directory.Exists(layoutPath))
                        Directory.CreateDirectory(layoutPath);
                }
                catch (Exception ex)
                {
                }

                return layoutPath;
            }
        }

        //----------------------------------------------------------------
        // Function  Save_palette
        //
        /// <summary>
        ///     Funkcja zapisuje profil na dysk jako plik *.Xml
        /// </summary>
        /// <param name="ob">Profil do zapisu</param>
        //----------------------------------------------------------------
        private static void Save_palette<T>(T ob, Type [] types)
        {
            try
            {
                // FileMode.Create replaces an existing file or creates a new one. The file is
                // emptied before serializing, so an exception during Serialize, swallowed below,
                // can leave it empty or only partly written.
                using (FileStream file = 
                       new FileStream(LayoutPath + 
                                      typeof(T).ToString() + ".xml",
                                      FileMode.Create))
                {
                    XmlSerializer ser; 
                    
                    // types lists extra types the serializer should accept for derived or
                    // object-typed members. Null means it knows only what T and its attributes
                    // declare.
                    if (types != null)
                        ser = new XmlSerializer(typeof(T), types);
                    else
                        ser = new XmlSerializer(typeof(T));
                                        
                    ser.Serialize(file, ob);
                }
            }
            catch (Exception ex)
            {
            }
        }

        //----------------------------------------------------------------
        // Function  Save_palette
        //
        /// <summary>
        ///     Funkcja zapisuje dane na dysk jako plik *.Xml
        /// </summary>
        /// <param name="ob"> Dane do zapisu </param>
        //----------------------------------------------------------------
        private static void Save_palette<T>(T ob)
        {
            // Passes null for types, so the serializer is built from T alone, matching how
            // Load_palette reads the file back.
            Save_palette<T>(ob, null);
        }

        //----------------------------------------------------------------
        //  Function  Save_palette
        //
        /// <summary>Funkcja zapisuje paletę kolorów do pliku xml</summary>
        //----------------------------------------------------------------
        private static void Save_palette<T>(string filename, T ob)
        {
            // Unlike the other overloads, this one writes to the given path and has no try/catch,
            // so an invalid path or a serializer error reaches the caller.
            using (FileStream file = new FileStream(filename, FileMode.Create))
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));
                
                ser.Serialize(file, ob);
            }
        }
        #endregion
    }
}
