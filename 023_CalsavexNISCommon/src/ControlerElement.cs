/*
 * Shows a controller on the map as an alarmable image element, with its pictures taken from
 * Controler\Default. Three constructors accept different controller types, and each chains to
 * this() so the image folder is always set before the object is bound. On redraw, alarm takes
 * priority over damage, and any other state shows the normal image.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using DorsaTor.Essential;

using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ControlerElement : AlarmableElement, IImages
    {
        public ControlerElement()
        {
            ImagePath = @"Controler\";
            ImageFolder = "Default";
        }

        public ControlerElement(KantechControler controler)
            : this()
        {
            appObject = controler;
        }

        public ControlerElement(KantechRestController controler)
            : this()
        {
            appObject = controler;
        }
        public ControlerElement(KaDeControlerSim controler)
             : this()
        {
            appObject = controler;
        }
        /// <summary>
        /// The base handling always runs first. The bound object is then replaced only when the
        /// incoming object is a KantechRestController with the same Id that IsTheSame also accepts.
        /// Other controller types keep the object they were built with.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            base.DevChanged(ob);
            if (ob is KantechRestController && _AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }
        /// <summary>
        /// Registers the image keys. RedrawAction here chooses only among alarm, damage and normal.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
        }

        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
