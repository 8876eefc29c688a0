/*
 * Shows a PolonPZB6000_4000 object as an image element on the plan. It registers three images and
 * draws damage while that state is active and normal otherwise.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента ПЗБ модуля Polon.
    /// </summary>
    [Serializable]
    public class FirePZBElement : ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            // No alarm image is registered or drawn, so only damage changes the picture.
            if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
        }
        public FirePZBElement() : base()
        {
            ImagePath = "FirePZB\\";
            ImageFolder = "Default";
        }
        public FirePZBElement(PolonPZB6000_4000 pzb) : this()
        {
            appObject = pzb;
        }
    }
}
