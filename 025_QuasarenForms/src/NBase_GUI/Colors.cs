/*
 * Holds a palette of forty numbered ARGB color slots plus four state strings, shaped for
 * XmlSerializer. Each slot lives in a public field marked XmlIgnore and is exposed through a
 * read/write property with the same number. As a result, the XML carries elements named Color1 to
 * Color40 and Blank_disabled to Blank_selected, not the lowercase field names. The constructor
 * creates an Argb for every slot before any setter can run. Each setter copies the four components
 * into that existing object instead of swapping the reference, and each getter hands out the live
 * Argb, so callers can change a slot by writing its a, r, g or b directly.
 */
namespace Quasaren.Forms.NBase_GUI
{
    using System.Xml.Serialization;

    /// <summary>
    /// ColorPalette
    /// </summary>
    [XmlInclude(typeof(System.Drawing.Color)),
     XmlInclude(typeof(Argb)),
     System.Serializable(),
     XmlType("ColorPalette")]
    public class ColorPalette
    {
        /// <summary>
        /// The field is XmlIgnore so the slot is written once, through Color1. Without the
        /// attribute, XmlSerializer would also write this public field as a second element named
        /// color1.
        /// </summary>
        [XmlIgnore]
        public Argb color1;

        /// <summary>
        /// This is the same object that Color2 returns. Code that keeps that reference sees later
        /// writes from the setter, because the setter changes this object in place rather than
        /// replacing it.
        /// </summary>
        [XmlIgnore]
        public Argb color2;

        [XmlIgnore]
        public Argb color3;

        [XmlIgnore]
        public Argb color4;

        [XmlIgnore]
        public Argb color5;

        [XmlIgnore]
        public Argb color6;

        [XmlIgnore]
        public Argb color7;

        [XmlIgnore]
        public Argb color8;

        [XmlIgnore]
        public Argb color9;

        /// <summary>
        /// All forty color fields follow the same pattern: ignored by the serializer, filled by the
        /// constructor and reached through the matching ColorN property.
        /// </summary>
        [XmlIgnore]
        public Argb color10;

        [XmlIgnore]
        public Argb color11;

        [XmlIgnore]
        public Argb color12;

        [XmlIgnore]
        public Argb color13;

        [XmlIgnore]
        public Argb color14;

        [XmlIgnore]
        public Argb color15;

        [XmlIgnore]
        public Argb color16;

        [XmlIgnore]
        public Argb color17;

        [XmlIgnore]
        public Argb color18;

        [XmlIgnore]
        public Argb color19;

        [XmlIgnore]
        public Argb color20;

        [XmlIgnore]
        public Argb color21;

        [XmlIgnore]
        public Argb color22;

        [XmlIgnore]
        public Argb color23;

        [XmlIgnore]
        public Argb color24;

        [XmlIgnore]
        public Argb color25;

        [XmlIgnore]
        public Argb color26;

        [XmlIgnore]
        public Argb color27;

        [XmlIgnore]
        public Argb color28;

        [XmlIgnore]
        public Argb color29;

        [XmlIgnore]
        public Argb color30;

        [XmlIgnore]
        public Argb color31;

        [XmlIgnore]
        public Argb color32;

        [XmlIgnore]
        public Argb color33;

        [XmlIgnore]
        public Argb color34;

        [XmlIgnore]
        public Argb color35;

        [XmlIgnore]
        public Argb color36;

        [XmlIgnore]
        public Argb color37;

        [XmlIgnore]
        public Argb color38;

        [XmlIgnore]
        public Argb color39;

        [XmlIgnore]
        public Argb color40;
       
        /// <summary>
        /// The constructor does not set this field, so it stays null until assigned. XmlSerializer
        /// writes no element for a null string, and reading a file without that element leaves the
        /// field null.
        /// </summary>
        [XmlIgnore]
        public string blank_disabled; 
        
        [XmlIgnore]
        public string blank_enabled;
        
        [XmlIgnore]
        public string blank_over;

        [XmlIgnore]
        public string blank_selected;

        //----------------------------------------------------------------
        // Constructor  ColorPalette / 1
        //----------------------------------------------------------------
        public ColorPalette()
        {
            // Every slot needs its own Argb before use, because each setter writes into the
            // existing object and would throw NullReferenceException on a null field. Sharing one
            // instance between two slots would make them change together.
            color1  = new Argb();   color2  = new Argb();
            color3  = new Argb();   color4  = new Argb();
            color5  = new Argb();   color6  = new Argb();
            color7  = new Argb();   color8  = new Argb();
            color9  = new Argb();   color10 = new Argb();
            color11 = new Argb();   color12 = new Argb();
            color13 = new Argb();   color14 = new Argb();
            color15 = new Argb();   color16 = new Argb();
            color17 = new Argb();   color18 = new Argb();
            color19 = new Argb();   color20 = new Argb();
            color21 = new Argb();   color22 = new Argb();
            color23 = new Argb();   color24 = new Argb();
            color25 = new Argb();   color26 = new Argb();
            color27 = new Argb();   color28 = new Argb();
            color29 = new Argb();   color30 = new Argb();
            color31 = new Argb();   color32 = new Argb();
            color33 = new Argb();   color34 = new Argb();
            color35 = new Argb();   color36 = new Argb();
            color37 = new Argb();   color38 = new Argb();
            color39 = new Argb();   color39 = new Argb();
            // After this line all forty slots hold a separate Argb with every component at zero. A
            // slot keeps that value when a loaded file lacks its element.
            color40 = new Argb();
        }

        /// <summary> 
        /// Kolor strony
        /// </summary>
        public string Blank_disabled
        {
            // Returns null if nothing has been assigned, either directly or by the serializer from
            // a Blank_disabled element.
            get
            {
                return blank_disabled;
            }
            // Stores the string exactly as given, with no check, so null or empty values are
            // accepted and kept.
            set
            {
               blank_disabled = value;
            }
        }

        /// <summary> 
        /// Kolor strony
        /// </summary>
        public string Blank_enabled
        {
            get
            {
                return blank_enabled;
            }
            // Assigning through this property or through the public blank_enabled field has the
            // same effect, since the setter only forwards the value.
            set
            {
               blank_enabled = value;
            }

        }

        /// <summary> 
        /// Kolor strony
        /// </summary>
        public string Blank_over
        {
            get
            {
                return blank_over;
            }
            set
            {
               blank_over = value;
            }
        }

        /// <summary> 
        /// Kolor strony
        /// </summary>
       public string Blank_selected
        {
            get
            {
                return blank_selected;
            }
            set
            {
               blank_selected = value;
            }
        }

        #region PaletaZegara
        //----------------------------------------------------------------
        //Property  Color1
        //----------------------------------------------------------------
        public Argb Color1 
        { 
            // Returns the live field, not a copy. A line such as LColor.Color1.r = 255 therefore
            // changes the palette itself, and PaletteSingleton sets its defaults this way.
            get 
            { 
                return color1; 
            } 
            // Copies component by component into color1 rather than replacing it, so references
            // taken earlier from the getter stay valid and see the new values. A null value throws
            // NullReferenceException when value.a is read.
            set 
            { 
                // Example: assigning an Argb holding 255, 210, 122, 0 leaves color1 as the same
                // object, now holding 255, 210, 122, 0. The passed object stays separate, so later
                // changes to it do not reach the palette.
                color1.a = value.a;
                color1.r = value.r; 
                color1.g = value.g; 
                color1.b = value.b; 
            } 
        }
            
        //----------------------------------------------------------------
        //Property  Color2
        //----------------------------------------------------------------
        public Argb Color2 
        { 
            get 
            { 
                return color2;
            } 
            // When the serializer reads a Color2 element, it builds an Argb from it and assigns it
            // through this setter. Its values then land in the object the constructor made.
            set 
            { 
                // No range check is made: a component below 0 or above 255 is stored unchanged.
                color2.a = value.a;
                color2.r = value.r; 
                color2.g = value.g; 
                color2.b = value.b; 
            } 
        }

        //----------------------------------------------------------------
        //Property  Color3
        //----------------------------------------------------------------
        public Argb Color3
        {
            get
            {
                 return color3;
            }
            set
            {
                // Assigning the slot its own value, as in Color3 = Color3, copies each component
                // onto itself and changes nothing. The order of the four copies does not matter,
                // because each reads only value and writes a separate component.
                color3.a = value.a; 
                color3.r = value.r; 
                color3.g = value.g; 
                color3.b = value.b; 
            } 
        }

        //----------------------------------------------------------------
        //Property  Color4
        //----------------------------------------------------------------
        public Argb Color4
        {
            get
            {
                 return color4;
            }
            set
            {
                color4.a = value.a; 
                color4.r = value.r;
                color4.g = value.g; 
                color4.b = value.b; 
            }
        }

        //----------------------------------------------------------------
        //Property  Color5
        //----------------------------------------------------------------
        public Argb Color5
        {
            get
            {
                 return color5;
            }
            // With the defaults that PaletteSingleton loads, Color6 holds 255, 210, 122, 0. After
            // Color5 = Color6, both slots hold those numbers but remain separate objects, so a
            // later change to Color6 does not appear in Color5.
            set
            {
                color5.a = value.a;
                color5.r = value.r; 
                color5.g = value.g; 
                color5.b = value.b; 
            } 
        }

        //----------------------------------------------------------------
        //Property  Color6
        //----------------------------------------------------------------
        public Argb Color6
        {
           get
           {
               return color6;

           }
            set
            {
                color6.a = value.a;
                color6.r = value.r; 
                color6.g = value.g; 
                color6.b = value.b; 
            } 
        }

        //----------------------------------------------------------------
        //Property  Color7
        //----------------------------------------------------------------
        public Argb Color7
        {
            // Never null after construction, since the constructor fills color7 and the setter
            // never replaces it. Only a direct assignment to the public field can change the
            // reference.
            get
            {
                 return color7;

            }
            set
            {
                color7.a = value.a;
                color7.r = value.r;
                color7.g = value.g;
                color7.b = value.b;
            } 
        }

        //----------------------------------------------------------------
        //Property  Color8
        //----------------------------------------------------------------
        public Argb Color8
        {
            get
            {
                 return color8;

            }
            set 
            {
                color8.a = value.a;
                color8.r = value.r;
                color8.g = value.g;
                color8.b = value.b;
            }
        }
                         
        //----------------------------------------------------------------
        //Property  Color9
        //----------------------------------------------------------------
        public Argb Color9
        {
            get
            {
                 return color9;

            }
           set
            {
                color9.a = value.a;
                color9.r = value.r;
                color9.g = value.g;
                color9.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color10
        //----------------------------------------------------------------
        public Argb Color10
        {
            get
            {
                 return color10;
            }
            // The setter always overwrites all four components. To change a single channel, write
            // that component through the getter instead, for example Color10.r = 90, which leaves
            // a, g and b as they were.
            set 
            { 
                color10.a = value.a;
                color10.r = value.r;
                color10.g = value.g;
                color10.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color11
        //----------------------------------------------------------------
        public Argb Color11
        {
            get
            {
                 return color11;
            }
           set 
            {
                color11.a = value.a;
                color11.r = value.r; 
                color11.g = value.g; 
                color11.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color12
        //----------------------------------------------------------------
        public Argb Color12
        {
            get
            {
                 return color12;
            }
            set
            {
                color12.a = value.a;
                color12.r = value.r;
                color12.g = value.g;
                color12.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color13
        //----------------------------------------------------------------
        public Argb Color13
        {
            get
            {
                 return color13;

            }
            // Because Argb is a class, value may be the very object another slot holds. The copy
            // still keeps the two slots as separate objects.
            set 
            { 
                color13.a = value.a;
                color13.r = value.r; 
                color13.g = value.g; 
                color13.b = value.b; 
            } 
        }

        //----------------------------------------------------------------
        //Property  Color14
        //----------------------------------------------------------------
        public Argb Color14
        {
            get
            {
                 return color14;
            }
            set 
            {
                color14.a = value.a;
                color14.r = value.r; 
                color14.g = value.g; 
                color14.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color15
        //----------------------------------------------------------------
        public Argb Color15
        {
            get
            {
                 return color15;
            }
            set
            {
                color15.a = value.a;
                color15.r = value.r; 
                color15.g = value.g; 
                color15.b = value.b; 
            } 
        }

        //----------------------------------------------------------------
        //Property  Color16
        //----------------------------------------------------------------
        public Argb Color16
        {
            get
            {
                 return color16;

            }
            set 
            { 
                color16.a = value.a;
                color16.r = value.r; 
                color16.g = value.g; 
                color16.b = value.b;
            } 
        }

        //----------------------------------------------------------------
        //Property  Color17
        //----------------------------------------------------------------
        public Argb Color17
        {
            get
            {
                 return color17;
            }
            // Setting a slot never raises an event or notifies anyone. Code that has already drawn
            // with the old values must read the slot again to see the change.
            set
            {
                color17.a = value.a;
                color17.r = value.r;
                color17.g = value.g;
                color17.b = value.b;
            } 
        }

        //----------------------------------------------------------------
        //Property  Color18
        //----------------------------------------------------------------
        public Argb Color18
        {
            get
            {
                    return color18;
            }
            set
            {
                color18.a = value.a;
                color18.r = value.r;
                color18.g = value.g;
                color18.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color19
        //----------------------------------------------------------------
        public Argb Color19
        {
            get
            {
                 return color19;
            }
            set
            {
                color19.a = value.a;
                color19.r = value.r;
                color19.g = value.g;
                color19.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color20
        //----------------------------------------------------------------
        public Argb Color20
        {
            get
            {
                 return color20;
            }
            set
            {
                color20.a = value.a;
                color20.r = value.r;
                color20.g = value.g;
                color20.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color21
        //----------------------------------------------------------------
        public Argb Color21
        {
            get
            {
                 return color21;
            }
            set
            {
                color21.a = value.a;
                color21.r = value.r;
                color21.g = value.g;
                color21.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color22
        //----------------------------------------------------------------
        public Argb Color22
        {
            get
            {
                 return color22;
            }
            set
            {
                color22.a = value.a;
                color22.r = value.r;
                color22.g = value.g;
                color22.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color23
        //----------------------------------------------------------------
        public Argb Color23
        {
            get
            {
                 return color23;
            }
            set
            {
                color23.a = value.a;
                color23.r = value.r;
                color23.g = value.g;
                color23.b = value.b;
            }

        }

        //----------------------------------------------------------------
        //Property  Color24
        //----------------------------------------------------------------
        public Argb Color24
        {
            get
            {
                 return color24;
            }
            set
            {
                 color24.a = value.a;
                 color24.r = value.r;
                 color24.g = value.g;
                 color24.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color25
        //----------------------------------------------------------------
        public Argb Color25
        {
            get
            {
                 return color25;
            }
            set
            {
                 color25.a = value.a;
                 color25.r = value.r;
                 color25.g = value.g;
                 color25.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color26
        //----------------------------------------------------------------
        public Argb Color26
        {
            get
            {
                 return color26;
            }
            // The alpha component is copied like the other three. The zero alpha that
            // PaletteSingleton gives Color26 by default is therefore kept or replaced together
            // with r, g and b.
            set
            {
                 color26.a = value.a;
                 color26.r = value.r;
                 color26.g = value.g;
                 color26.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color27
        //----------------------------------------------------------------
        public Argb Color27
        {
            get
            {
                 return color27;
            }
            set
            {
                 color27.a = value.a;
                 color27.r = value.r;
                 color27.g = value.g;
                 color27.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color28
        //----------------------------------------------------------------
        public Argb Color28
        {
            get
            {
                 return color28;

            }
            set
            {
                 color28.a = value.a;
                 color28.r = value.r;
                 color28.g = value.g;
                 color28.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color29
        //----------------------------------------------------------------
        public Argb Color29
        {
            get
            {
                 return color29;
            }
            set
            {
                 color29.a = value.a;
                 color29.r = value.r;
                 color29.g = value.g;
                 color29.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color30
        //----------------------------------------------------------------
        public Argb Color30
        {
            get
            {
                 return color30;
            }
            // Reading and writing the same slot from several threads is not coordinated here. A
            // reader may see some components from the old value and some from the new one.
            set
            {
                 color30.a = value.a;
                 color30.r = value.r;
                 color30.g = value.g;
                 color30.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color31
        //----------------------------------------------------------------
        public Argb Color31
        {
            get
            {
                 return color31;
            }
            set
            {
                 color31.a = value.a;
                 color31.r = value.r;
                 color31.g = value.g;
                 color31.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color32
        //----------------------------------------------------------------
        public Argb Color32
        {
            get
            {
                 return color32;

            }
            set
            {
                 color32.a = value.a;
                 color32.r = value.r;
                 color32.g = value.g;
                 color32.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color33
        //----------------------------------------------------------------
        public Argb Color33
        {
            get
            {
                 return color33;

            }
            set
            {
                 color33.a = value.a;
                 color33.r = value.r;
                 color33.g = value.g;
                 color33.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color34
        //----------------------------------------------------------------
        public Argb Color34
        {
            get
            {
                 return color34;
            }
            set
            {
                 color34.a = value.a;
                 color34.r = value.r;
                 color34.g = value.g;
                 color34.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color35
        //----------------------------------------------------------------
        public Argb Color35
        {
            get
            {
                 return color35;
            }
            set
            {
                 color35.a = value.a;
                 color35.r = value.r;
                 color35.g = value.g;
                 color35.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color36
        //----------------------------------------------------------------
        public Argb Color36
        {
            get
            {
                 return color36;
            }
            set
            {
                 color36.a = value.a;
                 color36.r = value.r;
                 color36.g = value.g;
                 color36.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color37
        //----------------------------------------------------------------
        public Argb Color37
        {
            get
            {
                 return color37;
            }
            set
            {
                 color37.a = value.a;
                 color37.r = value.r;
                 color37.g = value.g;
                 color37.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color38
        /// <summary>HierarchySelect Background color</summary>
        //----------------------------------------------------------------
        public Argb Color38
        {
            get
            {
                 return color38;
            }
            set
            {
                 color38.a = value.a;
                 color38.r = value.r;
                 color38.g = value.g;
                 color38.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color39
        /// <summary>MenuGroup Drag background color</summary>
        //----------------------------------------------------------------
        public Argb Color39
        {
            get
            {
                 return color39;
            }
            set
            {
                 color39.a = value.a;
                 color39.r = value.r;
                 color39.g = value.g;
                 color39.b = value.b;
            }
        }

        //----------------------------------------------------------------
        //Property  Color40
        /// <summary>ENABLED FONT button font color</summary>
        //----------------------------------------------------------------
        public Argb Color40
        {
            get
            {
                 return color40;
            }
            // This is the last slot of the palette. Another color would need its own field, a line
            // in the constructor and a property like this one, otherwise it would be neither
            // created nor written to XML.
            set
            {
                 color40.a = value.a;
                 color40.r = value.r;
                 color40.g = value.g;
                 color40.b = value.b;
            }
        }

        #endregion Kolor zegara
    }

    /// <summary>
    /// Klasa przedstawiająca kolor w różnych przestrzeniach
    /// </summary>
    [XmlInclude(typeof(System.Drawing.Color)),
     System.Serializable(),
     XmlType("Colors")]
    public class Argb
    {
        /// <summary>
        /// Kolor przeźroczysty
        /// </summary>
        public int a
        {
            // This public auto-property is what XmlSerializer writes and reads as the a element.
            // Any int is accepted, including negative numbers or values above 255.
            get;
            set;
        }

        /// <summary>
        /// Składowa czerwona
        /// </summary>
        public int r
        {
            get;
            set;
        }

        /// <summary>
        /// Składowa zielona
        /// </summary>
        public int g
        {
            // Like a, r and b, this component has no validation, so a range of 0 to 255 holds only
            // if callers keep to it.
            get;
            set;
        }

        /// <summary>
        /// Składowa niebieska
        /// </summary>
        public int b
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create an Argb while
        /// reading. A component absent from the XML keeps the 0 set here.
        /// </summary>
        public Argb()
        {
            // These assignments restate the int default of 0, so a new Argb holds 0, 0, 0, 0 for
            // a, r, g and b.
            a = 0;
            r = 0;
            g = 0;
            b = 0;
        }
    }
}
