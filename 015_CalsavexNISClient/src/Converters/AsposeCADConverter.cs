/*
 * Renders CAD drawings to PNG images held in memory, and reads a drawing's layer list, using
 * Aspose.CAD. The static constructor applies a license file once, before any member of the class
 * runs. The two static PNG overloads fix most rasterization settings and take colors, layers and,
 * in one overload, the page size from the caller. The instance overload instead takes every
 * setting from the values stored by the constructor. Each method loads the file, sets the options
 * and saves into a new MemoryStream; on any exception it logs the error and returns whatever the
 * stream holds.
 */
using Aspose.CAD;
using Aspose.CAD.FileFormats.Cad;
using Aspose.CAD.ImageOptions;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities;

namespace Calsavex.NIS.Client.Converters
{
    public class AsposeCADConverter
    {
        /// <summary>
        /// Runs once, before the first use of the class; when the configured path does not point to
        /// an existing file, no license is applied.
        /// </summary>
        static AsposeCADConverter()
        {
            var license = new Aspose.CAD.License();
            var licPath = ClientSide.Instance.AsposeCADLicensePath;
            if (File.Exists(licPath))
            {
                license.SetLicense(licPath);
            }
        }
        /// <summary>
        /// Rendering settings fixed at construction and read only by the instance ConvertCadToPng;
        /// the static members do not use them.
        /// </summary>
        private int Width { get; }
        private int Height { get; }
        private Color Background { get; }
        private Color Foreground { get; }
        private bool AutomaticLayoutsScaling { get; }
        private bool UseObjectColor { get; }
        private bool EmbedBackground { get; }
        private bool ExportAllLayoutContent { get; }
        private InterpolationMode InterpolationMode { get; }
        private SmoothingMode SmoothingMode { get; }
        private TextRenderingHint TextRenderingHint { get; }
        private bool NoScaling { get; }
        private RasterizationQualityValue RasterizationQuality { get; }

        public AsposeCADConverter(int width, int height,
            string backgroundColorName, bool automaticLayoutsScaling,
            bool useObjectColor, bool embedBackground, bool exportAllLayoutContent,
            InterpolationMode interpolationMode, SmoothingMode smoothingMode,
            TextRenderingHint textRenderingHint, string foregroundColorName,
            bool noScaling, RasterizationQualityValue rasterizationQuality)
        {
            Width = width;
            Height = height;
            // Only the two color names are converted here, through the library's Color type; the
            // other arguments are stored as given.
            Background = Color.FromName(backgroundColorName);
            AutomaticLayoutsScaling = automaticLayoutsScaling;
            UseObjectColor = useObjectColor;
            EmbedBackground = embedBackground;
            ExportAllLayoutContent = exportAllLayoutContent;
            InterpolationMode = interpolationMode;
            SmoothingMode = smoothingMode;
            TextRenderingHint = textRenderingHint;
            Foreground = Color.FromName(foregroundColorName);
            NoScaling = noScaling;
            RasterizationQuality = rasterizationQuality;
        }

        /// <summary>
        /// Returns the layers of the drawing at inputFile, or an empty list when loading or the
        /// cast fails; the failure is only logged, so callers can't tell an unreadable file from a
        /// drawing with no layers.
        /// </summary>
        public static CadLayersList GetLayers(string inputFile)
        {
            CadLayersList layersList = new CadLayersList();
            try
            {
                // The cast throws InvalidCastException when the file loads as a non-CAD image; the
                // catch below logs that like any other failure.
                using (CadImage cadImg = (CadImage)Aspose.CAD.Image.Load(inputFile))
                {
                    CadRasterizationOptions rasterizationOptions =
                        new CadRasterizationOptions();
                    layersList = cadImg.Layers;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Error in AsposeCADConverter ", ex);
            }
            return layersList;
        }

        /// <summary>
        /// Renders the chosen layers in one flat color with all quality settings at Medium; the
        /// page height is the drawing's own height and ChangeProportion derives the width from it.
        /// </summary>
        public static MemoryStream ConvertCadToPng(string inputFile, List<string> layers, System.Windows.Media.Color backgroundColor, System.Windows.Media.Color drawColor)
        {
            MemoryStream memoryStream = new MemoryStream();
            try
            {

                using (CadImage cadImg = (CadImage)Aspose.CAD.Image.Load(inputFile))
                {
                    CadRasterizationOptions rasterizationOptions =
                        new CadRasterizationOptions();
                    rasterizationOptions.AutomaticLayoutsScaling = true;
                    // WPF colors are copied component by component into the library's Color,
                    // keeping alpha.
                    rasterizationOptions.BackgroundColor = Color.FromArgb(backgroundColor.A, backgroundColor.R, backgroundColor.G, backgroundColor.B);
                    rasterizationOptions.DrawColor = Color.FromArgb(drawColor.A, drawColor.R, drawColor.G, drawColor.B);
                    // UseDrawColor paints every entity in drawColor instead of its own color.
                    rasterizationOptions.DrawType = Aspose.CAD.FileFormats.Cad.CadDrawTypeMode.UseDrawColor;
                    rasterizationOptions.EmbedBackground = true;
                    rasterizationOptions.ExportAllLayoutContent = false;
                    rasterizationOptions.GraphicsOptions = new GraphicsOptions()
                    {
                        InterpolationMode = InterpolationMode.Default,
                        SmoothingMode = SmoothingMode.Default,
                        TextRenderingHint = TextRenderingHint.SystemDefault
                    };
                    rasterizationOptions.NoScaling = false;
                    rasterizationOptions.Quality = new RasterizationQuality()
                    {
                        Arc = RasterizationQualityValue.Medium,
                        Hatch = RasterizationQualityValue.Medium,
                        ObjectsPrecision = RasterizationQualityValue.Medium,
                        Text = RasterizationQualityValue.Medium
                    };
                    // A null layers list throws here; the catch logs it and an empty stream is
                    // returned.
                    rasterizationOptions.Layers = layers.ToArray();
                    rasterizationOptions.UnitType = Aspose.CAD.ImageOptions.UnitType.Centimenter;
                    // The drawing's width is read but then replaced, because ChangeProportion
                    // derives the width from the height and may shrink both sides.
                    int pageWidth = cadImg.Width;
                    int pageHeight = cadImg.Height;
                    ChangeProportion(ref pageWidth, ref pageHeight);
                    rasterizationOptions.PageWidth = pageWidth;
                    rasterizationOptions.PageHeight = pageHeight;
                    PngOptions options = new PngOptions();
                    options.VectorRasterizationOptions = rasterizationOptions;
                    // No seek follows the save, so callers must set the stream's position before
                    // reading it.
                    cadImg.Save(memoryStream, options);

                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Error in AsposeCADConverter ", ex);
            }
            return memoryStream;
        }

        /// <summary>
        /// Uses the same fixed settings as the overload above, but the page size comes straight
        /// from the caller, with no proportion change and no unit type set.
        /// </summary>
        public static MemoryStream ConvertCadToPng(string inputFile, int pageWidth, int pageHeight, List<string> layers, System.Windows.Media.Color backgroundColor, System.Windows.Media.Color drawColor)
        {
            MemoryStream memoryStream = new MemoryStream();
            try
            {
                using (CadImage cadImg = (CadImage)Aspose.CAD.Image.Load(inputFile))
                {
                    CadRasterizationOptions rasterizationOptions =
                        new CadRasterizationOptions();
                    rasterizationOptions.PageWidth = pageWidth;
                    rasterizationOptions.PageHeight = pageHeight;
                    rasterizationOptions.AutomaticLayoutsScaling = true;
                    rasterizationOptions.BackgroundColor = Color.FromArgb(backgroundColor.A, backgroundColor.R, backgroundColor.G, backgroundColor.B);
                    rasterizationOptions.DrawColor = Color.FromArgb(drawColor.A, drawColor.R, drawColor.G, drawColor.B);
                    rasterizationOptions.DrawType = Aspose.CAD.FileFormats.Cad.CadDrawTypeMode.UseDrawColor;
                    rasterizationOptions.EmbedBackground = true;
                    rasterizationOptions.ExportAllLayoutContent = false;
                    rasterizationOptions.GraphicsOptions = new GraphicsOptions()
                    {
                        InterpolationMode = InterpolationMode.Default,
                        SmoothingMode = SmoothingMode.Default,
                        TextRenderingHint = TextRenderingHint.SystemDefault
                    };
                    rasterizationOptions.NoScaling = false;
                    rasterizationOptions.Quality = new RasterizationQuality()
                    {
                        Arc = RasterizationQualityValue.Medium,
                        Hatch = RasterizationQualityValue.Medium,
                        ObjectsPrecision = RasterizationQualityValue.Medium,
                        Text = RasterizationQualityValue.Medium
                    };
                    rasterizationOptions.Layers = layers.ToArray();
                    
                    PngOptions options = new PngOptions();
                    options.VectorRasterizationOptions = rasterizationOptions;

                    cadImg.Save(memoryStream, options);



                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Error in AsposeCADConverter ", ex);
            }
            return memoryStream;
        }

        /// <summary>
        /// Renders the whole drawing with the settings held by this instance; unlike the static
        /// overloads, it sets no layer list.
        /// </summary>
        public MemoryStream ConvertCadToPng(string inputFile)
        {
            MemoryStream memoryStream = new MemoryStream();
            try
            {
                using (CadImage cadImg = (CadImage)Aspose.CAD.Image.Load(inputFile))
                {

                    CadRasterizationOptions rasterizationOptions =
                        new CadRasterizationOptions();
                    // Width-to-height ratio of the drawing. Example: a 2000 by 1000 drawing gives
                    // 2, so with Width 800 and Height 800 the page is 800 by 400.
                    float proportion = (float)cadImg.Width / (float)cadImg.Height;
                    rasterizationOptions.PageWidth = Width;
                    rasterizationOptions.PageHeight = Height/proportion;
                    rasterizationOptions.AutomaticLayoutsScaling = AutomaticLayoutsScaling;
                    rasterizationOptions.BackgroundColor = Background;
                    rasterizationOptions.DrawColor = Foreground;
                    // UseObjectColor keeps each entity's own color; otherwise Foreground is used
                    // for every entity.
                    rasterizationOptions.DrawType = UseObjectColor ?
                        Aspose.CAD.FileFormats.Cad.CadDrawTypeMode.UseObjectColor :
                        Aspose.CAD.FileFormats.Cad.CadDrawTypeMode.UseDrawColor;
                    rasterizationOptions.EmbedBackground = EmbedBackground;
                    rasterizationOptions.ExportAllLayoutContent = ExportAllLayoutContent;
                    rasterizationOptions.GraphicsOptions = new GraphicsOptions()
                    {
                        InterpolationMode = InterpolationMode,
                        SmoothingMode = SmoothingMode,
                        TextRenderingHint = TextRenderingHint
                    };
                    rasterizationOptions.NoScaling = NoScaling;
                    // The single quality value is applied to arcs, hatches, object precision and
                    // text alike.
                    rasterizationOptions.Quality = new RasterizationQuality()
                    {
                        Arc = RasterizationQuality,
                        Hatch = RasterizationQuality,
                        ObjectsPrecision = RasterizationQuality,
                        Text = RasterizationQuality
                    };
                    PngOptions options = new PngOptions();
                    options.VectorRasterizationOptions = rasterizationOptions;
                    cadImg.Save(memoryStream, options);

                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Error in AsposeCADConverter ", ex);
            }
            return memoryStream;

        }

        /// <summary>
        /// Forces the page to a width-to-height ratio of 1.9591 based on the height alone, then
        /// shrinks both sides in 0.1% steps until neither exceeds 22000. Example: height 1000 gives
        /// width 1959 and no steps; height 15000 gives width 29386, which takes a few hundred steps
        /// to bring under the limit.
        /// </summary>
        private static void ChangeProportion(ref int pageWidth, ref int pageHeight)
        {
            double proportionWidthToHeight = 1.9591;
            pageWidth = (int)(pageHeight * proportionWidthToHeight);
            // Each pass truncates to int, so the ratio drifts slightly from 1.9591; both sides
            // drop on every pass, so the loop always ends.
            while (pageHeight > 22000 || pageWidth > 22000)
            {
                pageHeight = (int)(pageHeight / 1.001);
                pageWidth = (int)(pageWidth / 1.001);
            }
        }
    }
}
