/*
 * Version 1.9.34 panel update that stores each visual element's position and size as fractions of
 * the panel canvas, alongside the absolute values.
 */
using Calsavex.NIS.Common;
using System;
using System.Windows;

namespace Server.Core.ConfigurationUpdater
{
    internal class RelativeParametersUpdater : PanelsUpdaterBase
    {
        public RelativeParametersUpdater(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 9, 34))
        {
        }
        protected override void ActionOnPanel(Panel panel)
        {
            if (panel.LVisulaElements.Count > 0)
            {
                var size = panel.LastMainCanvasSize;
                // An unset canvas size (the default 0 by 0) falls back to the panel's pixel size.
                if (size == default(Size))
                {
                    var pixelSize = panel.PixelSize;
                    size = new Size(pixelSize.Width, pixelSize.Height);
                }
                foreach (var elem in panel.LVisulaElements)
                {
                    SetRelativeParameters(elem, size);
                }
            }
        }
        /// <summary>
        /// Example: Top 150 on a canvas 600 high gives RelativeTop 0.25, and Width 200 on a canvas
        /// 800 wide gives RelativeWidth 0.25.
        /// </summary>
        private void SetRelativeParameters(VisualElement vE, Size canvasSize)
        {
            vE.RelativeTop = vE.Top / canvasSize.Height;
            vE.RelativeLeft = vE.Left / canvasSize.Width;
            vE.RelativeWidth = vE.Width / canvasSize.Width;
            vE.RelativeHeight = vE.Height / canvasSize.Height;
        }
    }
}
