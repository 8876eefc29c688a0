/*
 * Draws a card reader on screen. RedrawAction checks the reader's active states and shows one of
 * the images registered in InitImages. The constructors set the image path and folder, and one
 * also links a Reader object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ReaderElement : ImageDeviceElement, IImages
    {
        #region METHODS OVERRIDE

        protected override void RedrawAction()
        {
            // accessGranted is checked before accessDenied, so if both are active the granted
            // image is shown. If neither is active, the normal image is shown.
            if (HasActive(State.accessGranted)) SetImageSourceAsync(ObtainImage("cardAccessGranted"));
            else if (HasActive(State.accessDenied)) SetImageSourceAsync(ObtainImage("cardAccessDenied"));
            else SetImageSourceAsync(ObtainImage("normal")); 
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("cardAccessGranted");
            bitmapEntries.Add("cardAccessDenied");
        }
        #endregion

        #region C-TOR
        public ReaderElement()
        {
            ImagePath = "Reader\\";
            ImageFolder = "Default";
        }
        public ReaderElement(Reader reader) : this()
        { 
            appObject = reader;
        }
        #endregion
    }
}
