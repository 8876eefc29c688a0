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

        /// <summary>
        /// A header line (a counter shown over the video); the mark tells which counter it shows,
        /// so that a newer line with the same mark takes its place.
        /// </summary>
        public PosListView(string line, Color color, string identificationMark)
            : this(line, color)
        {
            IdentificationMark = identificationMark;
        }

        public string IdentificationMark { get; set; } = "";

        public override string ToString()
        {
            return Line;
        }
    }
}
