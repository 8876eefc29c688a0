using System;
using System.Drawing;

namespace Quasaren.Common
{
    /// <summary>
    /// One line of text from a POS terminal or a plate reader, with its colour and time, as it is
    /// shown over a camera's video.
    /// </summary>
    [Serializable]
    public class PosListView
    {
        public string Line { get; set; } = "";
        public Color Color { get; set; } = Color.White;
        public DateTime Date { get; set; } = DateTime.Now;

        public PosListView()
        {
        }

        public PosListView(string line)
        {
            Line = line;
        }

        public PosListView(string line, Color color)
        {
            Line = line;
            Color = color;
        }

        public override string ToString()
        {
            return Line;
        }
    }
}
