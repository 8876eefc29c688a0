/*
 * Turns a string into eight lines of ASCII-art text. GetASCIArtCharacter sorts each character by
 * Unicode category and hands it to one of five switch tables. Each table pairs a glyph string with
 * the column width it was drawn at, and falls back to a blank three-column glyph.
 * GetASCIArtCharactersList maps a whole string to glyphs in order. WriteASCIArtTextTo then joins
 * row n of every glyph into output line n and passes the eight lines, top to bottom, to a
 * callback. Glyph objects are built afresh from the static strings on each lookup, so no glyph
 * object is reused between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Utilities.ASCIArt
{
    /// <summary>
    /// Every member is static; the class only serves as a container for the lookup tables and glyph
    /// strings.
    /// </summary>
    public class ASCIArtCharacters
    {
        /// <summary>
        /// Each width must equal the row length inside the paired string, because ASCIArtCharacter
        /// slices rows by it. A string therefore needs at least 8 × width + 14 characters, so 'A'
        /// at width 11 needs 102.
        /// </summary>
        private static ASCIArtCharacter GetUpperASCIArtCharacter(char c)
        {
            switch (c)
            {
                case 'A': return new ASCIArtCharacter(A, 11);
                case 'B': return new ASCIArtCharacter(B, 8);
                case 'C': return new ASCIArtCharacter(C, 9);
                case 'D': return new ASCIArtCharacter(D, 9);
                case 'E': return new ASCIArtCharacter(E, 9);
                case 'F': return new ASCIArtCharacter(F, 9);
                case 'G': return new ASCIArtCharacter(G, 9);
                case 'H': return new ASCIArtCharacter(H, 9);
                case 'I': return new ASCIArtCharacter(I, 8);
                case 'J': return new ASCIArtCharacter(J, 9);
                case 'K': return new ASCIArtCharacter(K, 7);
                case 'L': return new ASCIArtCharacter(L, 9);
                case 'M': return new ASCIArtCharacter(M, 9);
                case 'N': return new ASCIArtCharacter(N, 8);
                case 'O': return new ASCIArtCharacter(O, 9);
                case 'P': return new ASCIArtCharacter(P, 9);
                case 'Q': return new ASCIArtCharacter(Q, 9);
                case 'R': return new ASCIArtCharacter(R, 9);
                case 'S': return new ASCIArtCharacter(S, 9);
                case 'T': return new ASCIArtCharacter(T, 10);
                case 'U': return new ASCIArtCharacter(U, 9);
                case 'V': return new ASCIArtCharacter(V, 11);
                case 'W': return new ASCIArtCharacter(W, 15);
                case 'X': return new ASCIArtCharacter(X, 8);
                case 'Y': return new ASCIArtCharacter(Y, 10);
                case 'Z': return new ASCIArtCharacter(Z, 8);
                // Capitals outside A to Z, such as accented letters, also pass char.IsUpper and
                // end here as three blank columns.
                default: return ASCIArtCharacter.Empty;
            }
        }

        /// <summary>
        /// The parameter is named ch because a lowercase glyph field is named c. A parameter named
        /// c would hide that field inside this method, and the 'c' case would no longer compile.
        /// </summary>
        private static ASCIArtCharacter GetLowerASCIArtCharacter(char ch)
        {
            switch (ch)
            {
                case 'a': return new ASCIArtCharacter(a, 8);
                case 'b': return new ASCIArtCharacter(b, 8);
                case 'c': return new ASCIArtCharacter(c, 7);
                case 'd': return new ASCIArtCharacter(d, 8);
                case 'e': return new ASCIArtCharacter(e, 7);
                case 'f': return new ASCIArtCharacter(f, 6);
                case 'g': return new ASCIArtCharacter(g, 8);
                case 'h': return new ASCIArtCharacter(h, 8);
                // Lowercase widths range from 4 for 'i' and 'l' to 12 for 'm', so output lines
                // have no fixed column grid.
                case 'i': return new ASCIArtCharacter(i, 4);
                case 'j': return new ASCIArtCharacter(j, 6);
                case 'k': return new ASCIArtCharacter(k, 7);
                case 'l': return new ASCIArtCharacter(l, 4);
                case 'm': return new ASCIArtCharacter(m, 12);
                case 'n': return new ASCIArtCharacter(n, 8);
                case 'o': return new ASCIArtCharacter(o, 8);
                case 'p': return new ASCIArtCharacter(p, 8);
                case 'q': return new ASCIArtCharacter(q, 8);
                case 'r': return new ASCIArtCharacter(r, 7);
                case 's': return new ASCIArtCharacter(s, 6);
                case 't': return new ASCIArtCharacter(t, 6);
                case 'u': return new ASCIArtCharacter(u, 8);
                case 'v': return new ASCIArtCharacter(v, 8);
                case 'w': return new ASCIArtCharacter(w, 11);
                case 'x': return new ASCIArtCharacter(x, 7);
                case 'y': return new ASCIArtCharacter(y, 8);
                case 'z': return new ASCIArtCharacter(z, 6);
                default: return ASCIArtCharacter.Empty;
            }
        }

        /// <summary>
        /// char.IsDigit also accepts decimal digits from other scripts; only the ten ASCII digits
        /// have cases here, and the rest get the blank glyph.
        /// </summary>
        private static ASCIArtCharacter GetDigitASCIArtCharacter(char c)
        {
            switch (c)
            {
                case '1': return new ASCIArtCharacter(Digit1, 5);
                case '2': return new ASCIArtCharacter(Digit2, 7);
                case '3': return new ASCIArtCharacter(Digit3, 8);
                case '4': return new ASCIArtCharacter(Digit4, 9);
                case '5': return new ASCIArtCharacter(Digit5, 8);
                case '6': return new ASCIArtCharacter(Digit6, 8);
                case '7': return new ASCIArtCharacter(Digit7, 9);
                case '8': return new ASCIArtCharacter(Digit8, 8);
                case '9': return new ASCIArtCharacter(Digit9, 8);
                case '0': return new ASCIArtCharacter(Digit0, 8);
                default: return ASCIArtCharacter.Empty;
            }
        }

        /// <summary>
        /// Only Unicode punctuation reaches this table. That is why '_', '-' and all bracket kinds
        /// are here, while '$', '+', '&lt;', '=', '&gt;', '^', '`', '|' and '~', which Unicode
        /// classes as symbols, are in the symbol table. A case placed in the wrong table is never
        /// reached.
        /// </summary>
        private static ASCIArtCharacter GetPunctuationASCIArtCharacter(char c)
        {
            switch (c)
            {
                case '!': return new ASCIArtCharacter(Exclamation, 4);
                case '\"': return new ASCIArtCharacter(Quotation, 6);
                case '#': return new ASCIArtCharacter(Hash, 11);
                case '%': return new ASCIArtCharacter(Percent, 8);
                case '&': return new ASCIArtCharacter(Ampersand, 9);
                case '\'': return new ASCIArtCharacter(Apostrof, 4);
                case '(': return new ASCIArtCharacter(BracketOpen, 5);
                case ')': return new ASCIArtCharacter(BracketClose, 5);
                case '*': return new ASCIArtCharacter(Star, 10);
                case ',': return new ASCIArtCharacter(Comma, 4);
                case '-': return new ASCIArtCharacter(Dash, 9);
                case '.': return new ASCIArtCharacter(Dot, 4);
                case '/': return new ASCIArtCharacter(Slash, 8);
                case ':': return new ASCIArtCharacter(Colon, 4);
                case ';': return new ASCIArtCharacter(Semicolon, 4);
                case '?': return new ASCIArtCharacter(Question, 7);
                case '@': return new ASCIArtCharacter(At, 10);
                case '[': return new ASCIArtCharacter(SquareBracketOpen, 6);
                case '\\': return new ASCIArtCharacter(Backslash, 8);
                case ']': return new ASCIArtCharacter(SquareBracketClose, 6);
                case '_': return new ASCIArtCharacter(Underscore, 9);
                case '{': return new ASCIArtCharacter(CurlyBracketOpen, 6);
                case '}': return new ASCIArtCharacter(CurlyBracketClose, 6);
                default: return ASCIArtCharacter.Empty;
            }
        }

        /// <summary>
        /// Symbols without a case here, such as non-ASCII currency or math signs, get the blank
        /// glyph.
        /// </summary>
        private static ASCIArtCharacter GetSymbolASCIArtCharacter(char c)
        {
            switch (c)
            {
                case '$': return new ASCIArtCharacter(Dollar, 6);
                case '+': return new ASCIArtCharacter(Plus, 8);
                case '<': return new ASCIArtCharacter(Less, 6);
                case '=': return new ASCIArtCharacter(Equal, 9);
                case '>': return new ASCIArtCharacter(Greater, 6);
                case '^': return new ASCIArtCharacter(Circumflex, 5);
                case '`': return new ASCIArtCharacter(Grave, 4);
                case '|': return new ASCIArtCharacter(VerticalBar, 4);
                case '~': return new ASCIArtCharacter(Tilde, 6);
                default: return ASCIArtCharacter.Empty;
            }
        }

        /// <summary>
        /// Returns whatever the first matching table gives, even the blank default, without trying
        /// later tables. A space passes none of the tests and also becomes the three-column blank,
        /// so "A B" renders 11 + 3 + 8 = 22 columns wide.
        /// </summary>
        private static ASCIArtCharacter GetASCIArtCharacter(char c)
        {
            // The five tests cover disjoint Unicode categories, so reordering them would not
            // change which table a character reaches.
            if (char.IsUpper(c))
            {
                return GetUpperASCIArtCharacter(c);
            }
            if (char.IsLower(c))
            {
                return GetLowerASCIArtCharacter(c);
            }
            if (char.IsDigit(c))
            {
                return GetDigitASCIArtCharacter(c);
            }
            if (char.IsPunctuation(c))
            {
                return GetPunctuationASCIArtCharacter(c);
            }
            if (char.IsSymbol(c))
            {
                return GetSymbolASCIArtCharacter(c);
            }
            // Reached by whitespace, control characters and letters without case, such as CJK
            // ideographs.
            return ASCIArtCharacter.Empty;
        }

        /// <summary>
        /// Keeps one glyph per UTF-16 char in input order. A character outside the Basic
        /// Multilingual Plane arrives as two surrogate chars, each mapped to the blank glyph, so it
        /// takes 6 columns.
        /// </summary>
        private static List<ASCIArtCharacter> GetASCIArtCharactersList(string text)
        {
            List<ASCIArtCharacter> characters = new List<ASCIArtCharacter>();

            // A null text throws NullReferenceException here, and an empty text leaves the list
            // empty.
            foreach (char ch in text.ToCharArray())
            {
                characters.Add(GetASCIArtCharacter(ch));
            }

            return characters;
        }

        public static void WriteASCIArtTextToDebug(string text)
        {            WriteASCIArtTextTo(text, (s) => { });        }

        /// <summary>
        /// Works row by row because each writeLine call must receive one complete line: line l is
        /// row l of every glyph, concatenated left to right.
        /// </summary>
        private static void WriteASCIArtTextTo(string text, Action<string> writeLine)
        {
            // The glyph list is built once and then read eight times, once per output row.
            List<ASCIArtCharacter> characters = GetASCIArtCharactersList(text);

            // The bound 8 must match the row count that both ASCIArtCharacter constructors
            // allocate, or Lines[l] would go out of range. This loop variable also hides the glyph
            // field l for the rest of the method.
            for (int l = 0; l < 8; l++)
            {
                StringBuilder sb = new StringBuilder();

                foreach (var ch in characters)
                {
                    // No gap is inserted between glyphs; spacing comes from padding inside each
                    // glyph string, so "Hi" produces lines of 9 + 4 = 13 characters.
                    sb.Append(ch.Lines[l]);
                }

                // Called exactly eight times per text, even an empty one, which yields eight empty
                // lines.
                writeLine(sb.ToString());
            }
        }


        #region Character Map
        #region A B C D E F G H I J K L M

        /// <summary>
        /// Every glyph string begins its first row right after the opening quote and ends at its
        /// last row with no trailing break. Rows are separated by the file's two-character line
        /// breaks and padded with trailing spaces to the case's width. Trimming trailing whitespace
        /// or converting line endings would therefore shift every later row.
        /// </summary>
        static string A =
@"           
     /\    
    /  \   
   / /\ \  
  / ____ \ 
 /_/    \_\
           
           ";
        static string B =
@"  ____  
 |  _ \ 
 | |_) |
 |  _ < 
 | |_) |
 |____/ 
        
        ";
        static string C =
@"   _____ 
  / ____|
 | |     
 | |     
 | |____ 
  \_____|
         
         ";
        static string D =
@"  _____  
 |  __ \ 
 | |  | |
 | |  | |
 | |__| |
 |_____/ 
         
         ";
        static string E =
@"  ______ 
 |  ____|
 | |__   
 |  __|  
 | |____ 
 |______|
         
         ";
        static string F =
@"  ______ 
 |  ____|
 | |__   
 |  __|  
 | |     
 |_|     
         
         ";
        static string G =
@"   _____ 
  / ____|
 | |  __ 
 | | |_ |
 | |__| |
  \_____|
         
         ";
        static string H =
@"  _    _ 
 | |  | |
 | |__| |
 |  __  |
 | |  | |
 |_|  |_|
         
         ";
        static string I =
@"  _____ 
 |_   _|
   | |  
   | |  
  _| |_ 
 |_____|
        
        ";
        static string J =
@"       _ 
      | |
      | |
  _   | |
 | |__| |
  \____/ 
         
         ";
        static string K =
@"  _  __
 | |/ /
 | ' / 
 |  <  
 | . \ 
 |_|\_\
       
       ";
        static string L =
@"  _      
 | |     
 | |     
 | |     
 | |____ 
 |______|
         
         ";
        static string M =
@"  __  __ 
 |  \/  |
 | \  / |
 | |\/| |
 | |  | |
 |_|  |_|
         
         ";
        #endregion
        #region N O P Q R S T

        static string N =
@"  _   _ 
 | \ | |
 |  \| |
 | . ` |
 | |\  |
 |_| \_|
        
        ";
        static string O =
@"   ____  
  / __ \ 
 | |  | |
 | |  | |
 | |__| |
  \____/ 
         
         ";
        static string P =
@"  _____  
 |  __ \ 
 | |__) |
 |  ___/ 
 | |     
 |_|     
         
         ";
        static string Q =
@"   ____  
  / __ \ 
 | |  | |
 | |  | |
 | |__| |
  \___\_\
         
         ";
        static string R =
@"  _____  
 |  __ \ 
 | |__) |
 |  _  / 
 | | \ \ 
 |_|  \_\
         
         ";
        static string S =
@"   _____ 
  / ____|
 | (___  
  \___ \ 
  ____) |
 |_____/ 
         
         ";
        static string T =
@"  _______ 
 |__   __|
    | |   
    | |   
    | |   
    |_|   
          
          ";
        #endregion
        #region U V W X Y Z

        static string U =
@"  _    _ 
 | |  | |
 | |  | |
 | |  | |
 | |__| |
  \____/ 
         
         ";
        static string V =
@" __      __
 \ \    / /
  \ \  / / 
   \ \/ /  
    \  /   
     \/    
           
           ";
        /// <summary>
        /// At 15 columns this is the widest glyph, so its string needs at least 8 × 15 + 14 = 134
        /// characters.
        /// </summary>
        static string W =
@" __          __
 \ \        / /
  \ \  /\  / / 
   \ \/  \/ /  
    \  /\  /   
     \/  \/    
               
               ";
        static string X =
@" __   __
 \ \ / /
  \ V / 
   > <  
  / . \ 
 /_/ \_\
        
        ";
        static string Y =
@" __     __
 \ \   / /
  \ \_/ / 
   \   /  
    | |   
    |_|   
          
          ";
        static string Z =
@"  ______
 |___  /
    / / 
   / /  
  / /__ 
 /_____|
        
        ";
        #endregion

        #region a b c d e f g h i j k l m n o p q r s t u v w x y z

        /// <summary>
        /// Short lowercase glyphs like this one leave rows 0 and 1 blank, so their bodies end on
        /// row 5, the bottom row the capitals also use.
        /// </summary>
        static string a =
@"        
        
   __ _ 
  / _` |
 | (_| |
  \__,_|
        
        ";
        static string b =
@"  _     
 | |    
 | |__  
 | '_ \ 
 | |_) |
 |_.__/ 
        
        ";
        static string c =
@"       
       
   ___ 
  / __|
 | (__ 
  \___|
       
       ";
        static string d =
@"      _ 
     | |
   __| |
  / _` |
 | (_| |
  \__,_|
        
        ";
        static string e =
@"       
       
   ___ 
  / _ \
 |  __/
  \___|
       
       ";
        static string f =
@"   __ 
  / _|
 | |_ 
 |  _|
 | |  
 |_|  
      
      ";
        /// <summary>
        /// Descenders such as this one draw into rows 6 and 7, which many glyphs leave blank but
        /// must still contain so that all eight joined lines keep consistent widths.
        /// </summary>
        static string g =
@"        
        
   __ _ 
  / _` |
 | (_| |
  \__, |
   __/ |
  |___/ ";
        static string h =
@"  _     
 | |    
 | |__  
 | '_ \ 
 | | | |
 |_| |_|
        
        ";
        static string i =
@"  _ 
 (_)
  _ 
 | |
 | |
 |_|
    
    ";
        static string j =
@"    _ 
   (_)
    _ 
   | |
   | |
   | |
  _/ |
 |__/ ";
        static string k =
@"  _    
 | |   
 | | __
 | |/ /
 |   < 
 |_|\_\
       
       ";
        static string l =
@"  _ 
 | |
 | |
 | |
 | |
 |_|
    
    ";
        static string m =
@"            
            
  _ __ ___  
 | '_ ` _ \ 
 | | | | | |
 |_| |_| |_|
            
            ";
        static string n =
@"        
        
  _ __  
 | '_ \ 
 | | | |
 |_| |_|
        
        ";
        static string o =
@"        
        
   ___  
  / _ \ 
 | (_) |
  \___/ 
        
        ";
        static string p =
@"        
        
  _ __  
 | '_ \ 
 | |_) |
 | .__/ 
 | |    
 |_|    ";
        static string q =
@"        
        
   __ _ 
  / _` |
 | (_| |
  \__, |
     | |
     |_|";
        static string r =
@"       
       
  _ __ 
 | '__|
 | |   
 |_|   
       
       ";
        static string s =
@"      
      
  ___ 
 / __|
 \__ \
 |___/
      
      ";
        static string t =
@"  _   
 | |  
 | |_ 
 | __|
 | |_ 
  \__|
      
      ";
        static string u =
@"        
        
  _   _ 
 | | | |
 | |_| |
  \__,_|
        
        ";
        static string v =
@"        
        
 __   __
 \ \ / /
  \ V / 
   \_/  
        
        ";
        static string w =
@"           
           
 __      __
 \ \ /\ / /
  \ V  V / 
   \_/\_/  
           
           ";
        static string x =
@"       
       
 __  __
 \ \/ /
  >  < 
 /_/\_\
       
       ";
        static string y =
@"        
        
  _   _ 
 | | | |
 | |_| |
  \__, |
   __/ |
  |___/ ";
        static string z =
@"      
      
  ____
 |_  /
  / / 
 /___|
      
      ";
        #endregion

        #region 1 2 3 4 5 6 7 8 9 0

        /// <summary>
        /// Digit widths run from 5 for '1' to 9 for '4' and '7', so numbers rendered in separate
        /// calls do not line up column by column.
        /// </summary>
        static string Digit1 =
@"  __ 
 /_ |
  | |
  | |
  | |
  |_|
     
     ";
        static string Digit2 =
@"  ___  
 |__ \ 
    ) |
   / / 
  / /_ 
 |____|
       
       ";
        static string Digit3 =
@"  ____  
 |___ \ 
   __) |
  |__ < 
  ___) |
 |____/ 
        
        ";
        static string Digit4 =
@"  _  _   
 | || |  
 | || |_ 
 |__   _|
    | |  
    |_|  
         
         ";
        static string Digit5 =
@"  _____ 
 | ____|
 | |__  
 |___ \ 
  ___) |
 |____/ 
        
        ";
        static string Digit6 =
@"    __  
   / /  
  / /_  
 | '_ \ 
 | (_) |
  \___/ 
        
        ";
        static string Digit7 =
@"  ______ 
 |____  |
     / / 
    / /  
   / /   
  /_/    
         
         ";
        static string Digit8 =
@"   ___  
  / _ \ 
 | (_) |
  > _ < 
 | (_) |
  \___/ 
        
        ";
        static string Digit9 =
@"   ___  
  / _ \ 
 | (_) |
  \__, |
    / / 
   /_/  
        
        ";
        static string Digit0 =
@"   ___  
  / _ \ 
 | | | |
 | | | |
 | |_| |
  \___/ 
        
        ";
        #endregion

        #region !"#%&'()*,-./:;?@[\]_{}
        static string Exclamation =
@"  _ 
 | |
 | |
 | |
 |_|
 (_)
    
    ";
        static string Quotation =
@"  _ _ 
 ( | )
  V V 
      
      
      
      
      ";
        static string Hash =
@"    _  _   
  _| || |_ 
 |_  __  _|
  _| || |_ 
 |_  __  _|
   |_||_|  
           
           ";
        static string Percent =
@"  _   __
 (_) / /
    / / 
   / /  
  / / _ 
 /_/ (_)
        
        ";
        static string Ampersand =
@"         
   ___   
  ( _ )  
  / _ \/\
 | (_>  <
  \___/\/
         
         ";
        static string Apostrof =
@"  _ 
 ( )
 |/ 
    
    
    
    
    ";
        static string BracketOpen =
@"   __
  / /
 | | 
 | | 
 | | 
 | | 
  \_\
     ";
        static string BracketClose =
@" __  
 \ \ 
  | |
  | |
  | |
  | |
 /_/ 
     ";
        static string Star =
@"     _    
  /\| |/\ 
  \ ` ' / 
 |_     _|
  / , . \ 
  \/|_|\/ 
          
          ";
        /// <summary>
        /// Drawn in rows 4 to 6, so the round part on row 5 sits on the same bottom row as capital
        /// letters, with the tail below it.
        /// </summary>
        static string Comma =
@"    
    
    
    
  _ 
 ( )
 |/ 
    ";
        static string Dash =
@"         
         
  ______ 
 |______|
         
         
         
         ";
        static string Dot =
@"    
    
    
    
  _ 
 (_)
    
    ";
        static string Slash =
@"      __
     / /
    / / 
   / /  
  / /   
 /_/    
        
        ";
        static string Colon =
@"    
  _ 
 (_)
    
  _ 
 (_)
    
    ";
        static string Semicolon =
@"    
  _ 
 (_)
    
  _ 
 ( )
 |/ 
    ";
        static string Question =
@"  ___  
 |__ \ 
    ) |
   / / 
  |_|  
  (_)  
       
       ";
        /// <summary>
        /// Its lower curve reaches row 6, one row past the bottom row of capitals.
        /// </summary>
        static string At =
@"          
    ____  
   / __ \ 
  / / _` |
 | | (_| |
  \ \__,_|
   \____/ 
          ";
        static string SquareBracketOpen =
@"  ___ 
 |  _|
 | |  
 | |  
 | |  
 | |_ 
 |___|
      ";
        static string Backslash =
@" __     
 \ \    
  \ \   
   \ \  
    \ \ 
     \_\
        
        ";
        static string SquareBracketClose =
@"  ___ 
 |_  |
   | |
   | |
   | |
  _| |
 |___|
      ";
        /// <summary>
        /// Drawn only in rows 6 and 7, below the row where capitals end.
        /// </summary>
        static string Underscore =
@"         
         
         
         
         
         
  ______ 
 |______|";
        static string CurlyBracketOpen =
@"    __
   / /
  | | 
 / /  
 \ \  
  | | 
   \_\
      ";
        static string CurlyBracketClose =
@" __   
 \ \  
  | | 
   \ \
   / /
  | | 
 /_/  
      ";
        #endregion
        #region $+<=>^`|~
        /// <summary>
        /// Adding a glyph needs both a field and a case in the table matching the character's
        /// Unicode category, since GetASCIArtCharacter picks the table before any case is checked.
        /// </summary>
        static string Dollar =
@"   _  
  | | 
 / __)
 \__ \
 (   /
  |_| 
      
      ";
        static string Plus =
@"        
    _   
  _| |_ 
 |_   _|
   |_|  
        
        
        ";
        static string Less =
@"    __
   / /
  / / 
 < <  
  \ \ 
   \_\
      
      ";
        static string Equal =
@"         
  ______ 
 |______|
  ______ 
 |______|
         
         
         ";
        static string Greater =
@" __   
 \ \  
  \ \ 
   > >
  / / 
 /_/  
      
      ";
        static string Circumflex =
@"  /\ 
 |/\|
     
     
     
     
     
     ";
        static string Grave =
@"  _ 
 ( )
  \|
    
    
    
    
    ";
        static string VerticalBar =
@"  _ 
 | |
 | |
 | |
 | |
 | |
 | |
 |_|";
        static string Tilde =
@"  /\/|
 |/\/ 
      
      
      
      
      
      ";
        #endregion
        #endregion
    }
}
