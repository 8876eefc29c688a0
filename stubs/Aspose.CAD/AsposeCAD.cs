// Plain stand-in for Aspose.CAD, the paid DWG/DXF reader and renderer that the client's CAD
// import (AsposeCADConverter) calls; it is not to be used here. It reads no drawing: Image.Load
// refuses every file with NotSupportedException, so the import lists no layers and its PNG stays
// empty (the client then shows its error). The licence is accepted as a file name only. The
// option classes keep the values the client sets.
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.CAD.ImageOptions;

namespace Aspose.CAD
{
    public class License
    {
        public string FileName { get; private set; }

        public void SetLicense(string licenseName)
        {
            FileName = licenseName;
        }
    }

    /// <summary>
    /// A loaded drawing. Load reads none.
    /// </summary>
    public abstract class Image : IDisposable
    {
        public abstract int Width { get; }

        public abstract int Height { get; }

        public static Image Load(string filePath)
        {
            throw new NotSupportedException("Aspose.CAD stand-in: no CAD reader, " + Path.GetFileName(filePath) + " is not read");
        }

        public abstract void Save(Stream stream, ImageOptionsBase options);

        public virtual void Dispose()
        {
        }
    }

    public struct Color
    {
        public byte A { get; private set; }
        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }

        public static Color FromArgb(int alpha, int red, int green, int blue)
        {
            return new Color { A = (byte)alpha, R = (byte)red, G = (byte)green, B = (byte)blue };
        }

        public static Color FromName(string name)
        {
            var color = System.Drawing.Color.FromName(name);
            return FromArgb(color.A, color.R, color.G, color.B);
        }
    }

    public enum InterpolationMode
    {
        Default,
        Low,
        High,
        Bilinear,
        Bicubic,
        NearestNeighbor,
        HighQualityBilinear,
        HighQualityBicubic
    }

    public enum SmoothingMode
    {
        Default,
        HighSpeed,
        HighQuality,
        None,
        AntiAlias
    }

    public enum TextRenderingHint
    {
        SystemDefault,
        SingleBitPerPixelGridFit,
        SingleBitPerPixel,
        AntiAliasGridFit,
        AntiAlias,
        ClearTypeGridFit
    }
}

namespace Aspose.CAD.FileFormats.Cad
{
    public enum CadDrawTypeMode
    {
        UseDrawColor,
        UseObjectColor
    }

    public class CadLayersList : List<string>
    {
        public List<string> GetLayersNames()
        {
            return new List<string>(this);
        }
    }

    public abstract class CadImage : Image
    {
        public abstract CadLayersList Layers { get; }
    }
}

namespace Aspose.CAD.ImageOptions
{
    public enum UnitType
    {
        Millimeter,
        Centimenter,
        Inch
    }

    public enum RasterizationQualityValue
    {
        Low,
        Medium,
        High
    }

    public class RasterizationQuality
    {
        public RasterizationQualityValue Arc { get; set; }
        public RasterizationQualityValue Hatch { get; set; }
        public RasterizationQualityValue ObjectsPrecision { get; set; }
        public RasterizationQualityValue Text { get; set; }
    }

    public class GraphicsOptions
    {
        public InterpolationMode InterpolationMode { get; set; }
        public SmoothingMode SmoothingMode { get; set; }
        public TextRenderingHint TextRenderingHint { get; set; }
    }

    public abstract class ImageOptionsBase
    {
        public CadRasterizationOptions VectorRasterizationOptions { get; set; }
    }

    public class PngOptions : ImageOptionsBase
    {
    }

    public class CadRasterizationOptions
    {
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
        public bool AutomaticLayoutsScaling { get; set; }
        public Color BackgroundColor { get; set; }
        public Color DrawColor { get; set; }
        public FileFormats.Cad.CadDrawTypeMode DrawType { get; set; }
        public bool EmbedBackground { get; set; }
        public bool ExportAllLayoutContent { get; set; }
        public GraphicsOptions GraphicsOptions { get; set; }
        public bool NoScaling { get; set; }
        public RasterizationQuality Quality { get; set; }
        public string[] Layers { get; set; }
        public UnitType UnitType { get; set; }
    }
}
