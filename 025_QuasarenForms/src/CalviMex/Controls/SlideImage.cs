using Quasaren.Forms.CalviMex.Interfaces;
using Quasaren.Forms.NBase_GUI.CalsavexPalette;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Quasaren.Forms.CalviMex.Controls
{
    /// <summary>
    /// One slide of a SlideManager strip: the image, framed in the event's colour, over a line
    /// with its time and description. A click makes it the controller's active slide.
    /// </summary>
    public class SlideImage : UserControl
    {
        private readonly SlideImageControler controler;

        public SlideImage(Image image, string description, Color color, DateTime timeStamp, SlideImageControler controler)
        {
            this.controler = controler;
            Size = new Size(160, 140);
            Padding = new Padding(3);
            BackColor = color;

            PictureBox picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, Image = image };
            Label label = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 18,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = timeStamp.ToString("yyyy-MM-dd HH:mm:ss") + " " + description,
                ForeColor = BasePalette.TextLight,
                BackColor = BasePalette.Graphite
            };
            picture.Click += (s, e) => OnClick(e);
            label.Click += (s, e) => OnClick(e);
            Controls.Add(picture);
            Controls.Add(label);
        }

        /// <summary>
        /// A slide of an image file, described by its name and last write time.
        /// </summary>
        public SlideImage(string file, SlideImageControler controler)
            : this(LoadImage(file), Path.GetFileName(file), BasePalette.DimGray, File.GetLastWriteTime(file), controler)
        {
        }

        private static Image LoadImage(string file)
        {
            // Copied so the file is not kept open while the slide lives.
            using (FileStream stream = File.OpenRead(file))
            using (Image image = Image.FromStream(stream))
                return new Bitmap(image);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (controler != null)
                controler.ActiveSlideImage = this;
        }
    }
}
