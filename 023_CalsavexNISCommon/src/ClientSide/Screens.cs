/*
 * Tracks the connected screens through one preview window per screen, numbered from 1 in
 * AllScreens order. When display settings change, it rebuilds those windows and refreshes every
 * open IMainWindow. A lookup for a missing number falls back to the last screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using Calsavex.NIS.Common.ClientSide;
using Microsoft.Win32;
using ScreenForms = System.Windows.Forms.Screen;

namespace Calsavex.NIS.Common.ClientSide
{
    public sealed class Screens
    {
        private static Dictionary<int, ScreenPreviewWindow> screenPreviewWindows;

        static Screens()
        {
            InitializeScreenPreviewWindows();

            // The preview windows are rebuilt first, so Count and GetBounds already reflect the
            // new screens when the main windows refresh.
            SystemEvents.DisplaySettingsChanged += (s, e) =>
            {
                InitializeScreenPreviewWindows();
                ResizeAndRelocateMainWindows();
            };

        }

        private static void InitializeScreenPreviewWindows()
        {
            screenPreviewWindows = new Dictionary<int, ScreenPreviewWindow>();
            int nb = 1;
            foreach (ScreenForms screen in ScreenForms.AllScreens)
            {
                ScreenPreviewWindow screenPreview = new ScreenPreviewWindow(screen, nb);
                screenPreview.WindowState = WindowState.Maximized;
                screenPreviewWindows.Add(nb, screenPreview);
                nb++;
            }
        }
               
        private static void ResizeAndRelocateMainWindows()
        {
            foreach (var screenApp in System.Windows.Application.Current.Windows.OfType<IMainWindow>())
            {
                screenApp.RefreshLocationSizeAndPanel();
            }
        }

        public static Rectangle GetBounds(int screenNumber)
        {
            return GetScreenPreviewFor(screenNumber).Bounds;
        }

        public static void ShowScreenPreview(int monitorNb)
        {
            if (!ClientSide.Instance.DisableMonitorsPreview)
            {
                GetScreenPreviewFor(monitorNb).Show(monitorNb);
            }
        }

        public static void HideScreenPreview(int monitorNb)
        {
            GetScreenPreviewFor(monitorNb).Hide();
        }


        /// <summary>
        /// An unknown number falls back to the last window: with two screens, 4 gives screen 2's
        /// window. With no screens, Last throws.
        /// </summary>
        private static ScreenPreviewWindow GetScreenPreviewFor(int screenNb)
        {
            return screenPreviewWindows.ContainsKey(screenNb)
                ? screenPreviewWindows[screenNb]
                : screenPreviewWindows.Values.Last();
        }

        internal static int Count
        {
            get
            {
                return screenPreviewWindows.Count;
            }
        }

        /// <summary>
        /// Returns the larger of two ratios: the primary working area's width and height in pixels,
        /// each divided by the matching primary screen size in device-independent units. For
        /// example, 1920×1040 over 1536×864 gives max(1.25, 1.204) = 1.25.
        /// </summary>
        public static double GetRatio(int screenNumber)
        {
            return Math.Max(ScreenForms.PrimaryScreen.WorkingArea.Width / System.Windows.SystemParameters.PrimaryScreenWidth,
                ScreenForms.PrimaryScreen.WorkingArea.Height / System.Windows.SystemParameters.PrimaryScreenHeight);
        }

    }
}
