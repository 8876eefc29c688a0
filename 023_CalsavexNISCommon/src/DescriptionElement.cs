/*
 * Shows a label whose visibility depends on whether descriptions are enabled, and the constructor
 * runs Init through the dispatcher. Init resets LastDescState to not_initialized before reading
 * it, so the visibility comes from the client-wide default. It collapses the label anyway when
 * IsHidden is set, then applies a fixed font, size and colour before base.Init.
 */
using System;
using System.Drawing;
using System.Windows;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DescriptionElement : LabelElement
    {
        public enum DescState
        {
            not_initialized = 0,
            enabled,
            disabled
        }

        public DescState LastDescState;
        public DescriptionElement()
        {
            // Deferred with BeginInvoke, so Init runs after construction finishes, on the
            // dispatcher thread.
            Tools.DispatcherBeginInvoke(() =>
            {                
                Init();
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }
        /// <summary>
        /// Changes only the WPF visibility, not LastDescState, so the next Init goes back to the
        /// client default.
        /// </summary>
        public void SetDescriptionVisibility(bool IsVisible)
        {
            if (!IsVisible)
            {
                WPFElement.Visibility = Visibility.Collapsed;
            }
            else
            {
                WPFElement.Visibility = Visibility.Visible;
            }
        }

        public override void Init(VisualElementInitParameters initParameters = null)
        {
            LastDescState = DescState.not_initialized;
            if (!IsDescEnabled() || IsHidden)
            {
                WPFElement.Visibility = Visibility.Collapsed;
            }
            else
            {
                WPFElement.Visibility = Visibility.Visible;
            }

            MyLabel.FontSize = 30;
            MyLabel.Content = "yuityityityiyiyi";
            WPFElement.VerticalAlignment = VerticalAlignment.Center;
            WPFElement.Height = 100;
            WPFElement.Width = 100;
            MyLabel.Foreground = System.Windows.Media.Brushes.Red;

            base.Init(initParameters);
        }
        /// <summary>
        /// enabled gives true, disabled gives false, and not_initialized falls back to
        /// DescriptionEnabledByDefault.
        /// </summary>
        bool IsDescEnabled()
        {
            if (LastDescState == DescState.not_initialized)
            {
                return ClientSide.ClientSide.Instance.DescriptionEnabledByDefault;
            }
            else if (LastDescState == DescState.enabled)
            {
                return true;
            }
            return false;
        }
    }
}
