using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calsavex.Video.Core.Template;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Control of the multi-video element: it draws the areas of the view's layout, each named
    /// after the stream assigned to it.
    /// </summary>
    public class MultiVideoWPFElement : UserControl
    {
        private readonly Canvas canvas = new Canvas { Background = Brushes.Black };
        private VideoDivisionTemplate division;
        private List<string> streams;

        public MultiVideoWPFElement()
        {
            Content = canvas;
            SizeChanged += (sender, e) => Redraw();
        }

        public void DrawDevision(VideoDivisionTemplate division, List<string> streams)
        {
            this.division = division;
            this.streams = streams;
            Redraw();
        }

        private void Redraw()
        {
            canvas.Children.Clear();
            if (division == null)
            {
                return;
            }
            for (int i = 0; i < division.Areas.Count; i++)
            {
                DivisionArea area = division.Areas[i];
                string stream = streams != null && i < streams.Count ? streams[i] : null;
                var cell = new Border
                {
                    Width = area.Width * ActualWidth,
                    Height = area.Height * ActualHeight,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Child = new TextBlock
                    {
                        Text = stream ?? "",
                        Foreground = Brushes.White,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    }
                };
                Canvas.SetLeft(cell, area.Left * ActualWidth);
                Canvas.SetTop(cell, area.Top * ActualHeight);
                canvas.Children.Add(cell);
            }
        }
    }
}
