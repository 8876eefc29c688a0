using System.Drawing;

namespace Quasaren.Forms.NBase_GUI.CalsavexPalette
{
    /// <summary>
    /// Named colours of the application's palette. Each name reads one entry of the numbered
    /// palette (PaletteSingleton, Layout\...PaletteSingleton.xml or its built-in defaults), so a
    /// palette file changes them all; extraNN is entry ColorNN.
    /// </summary>
    public static class BasePalette
    {
        private static ColorPalette P => PaletteSingleton.Instance.LColor;

        internal static Color ToColor(Argb c) => Color.FromArgb(c.a, c.r, c.g, c.b);

        public static Color Black => ToColor(P.Color5);
        public static Color Orange => ToColor(P.Color6);
        public static Color BlackLight => ToColor(P.Color7);
        public static Color GrayDark => ToColor(P.Color9);
        public static Color GraphiteLight => ToColor(P.Color10);
        public static Color TextColorDisabled => ToColor(P.Color12);
        public static Color TextColorSelected => ToColor(P.Color13);
        public static Color GrayLight => ToColor(P.Color14);
        public static Color Gray => ToColor(P.Color16);
        public static Color DimGray => ToColor(P.Color17);
        public static Color Gainsboro => ToColor(P.Color18);
        public static Color Silver => ToColor(P.Color19);
        public static Color LightGray => ToColor(P.Color20);
        public static Color TextColorOver => ToColor(P.Color20);
        public static Color Gray1 => ToColor(P.Color22);
        public static Color Progressbar_light99 => ToColor(P.Color24);
        public static Color Transparent => ToColor(P.Color26);
        public static Color Graphite => ToColor(P.Color32);
        public static Color TextDark => ToColor(P.Color3);
        public static Color TextLight => ToColor(P.Color2);
        public static Color TextColorEnabled => ToColor(P.Color40);
        public static Color extra29 => ToColor(P.Color29);
        public static Color extra33 => ToColor(P.Color33);
        public static Color extra34 => ToColor(P.Color34);
        public static Color extra35 => ToColor(P.Color35);
        public static Color extra36 => ToColor(P.Color36);
        public static Color extra37 => ToColor(P.Color37);
        public static Color extra38 => ToColor(P.Color38);
        public static Color extra39 => ToColor(P.Color39);
    }

    /// <summary>
    /// Menu and tool strip colours, from the same numbered palette.
    /// </summary>
    public static class ToolStripPalette
    {
        private static ColorPalette P => PaletteSingleton.Instance.LColor;

        public static Color MenuItemBackground => BasePalette.ToColor(P.Color8);
        public static Color ActiveBorder => BasePalette.ToColor(P.Color21);
        public static Color TextItemNormal => BasePalette.ToColor(P.Color19);
        public static Color TextItemLight => BasePalette.ToColor(P.Color13);
        public static Color TextItemDisableNormal => BasePalette.ToColor(P.Color12);
        public static Color TextItemDisableLight => BasePalette.ToColor(P.Color11);
    }
}
