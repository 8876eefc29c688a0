/*
 * Gives a canvas panel a slider whose maximum comes from the shared ClientSide instance's MaxZoom,
 * and a different canvas background when the application language is pl.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common.Controls
{
    /// <summary>
    /// Interaction logic for ScrollCanvasPanelControl.xaml
    /// </summary>
    public partial class ScrollCanvasPanelControl : UserControl
    {
        public ScrollCanvasPanelControl()
        {
            this.InitializeComponent();
            // This must come after InitializeComponent, which creates MainSlider from the markup.
            this.MainSlider.Maximum = ClientSide.ClientSide.Instance.MaxZoom;
        }

        private void ScrollCanvasPanelControl_Initialized(object sender, System.EventArgs e)
        {
            if (ClientSide.ClientSide.Instance.applicationLang == Translation.LanguageName.pl)
            {
                // Other languages keep whatever background the markup sets.
                this.MainCanvas.Background = (System.Windows.Media.ImageBrush)this.Resources["backgroundPL"];
            }
        }
    }
}
