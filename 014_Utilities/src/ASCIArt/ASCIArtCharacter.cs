/*
 * Holds one ASCII-art glyph as eight equal-width text rows, either blank or sliced from a
 * multi-line string.
 */
namespace Utilities.ASCIArt
{
    public class ASCIArtCharacter
    {
        public string[] Lines { get; private set; }

        public ASCIArtCharacter(int width)
        {
            Lines = new string[8];
            for (int i = 0; i < 8; i++)
            {
                Lines[i] = new string(' ', width);
            }
        }

        public ASCIArtCharacter(string character, int width)
        {
            Lines = new string[8];
            for (int i = 0; i < 8; i++)
            {
                // Row i begins after i rows of width characters, each followed by a two-character
                // line break: width 9 puts row 2 at index 22.
                Lines[i] = character.Substring(i * width + i * 2, width);
            }
        }

        public static ASCIArtCharacter Empty => new ASCIArtCharacter(width: 3);
    }
}
