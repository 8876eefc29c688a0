/*
 * Plan element for a controller output, built on OnOffElement, bound to an Output object and drawn
 * from the Output image folder.
 */
using System;
using Calsavex.NIS.Common.ClientSide;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Представление выхода контроллера на конфигурационном плане
    /// </summary>
    [Serializable]
    public class LanControllerOutputElement : OnOffElement, IImages
    {
        public bool DisableOutput { get; set; }

        public LanControllerOutputElement():base()
        {
            ImagePath = "Output\\";
            ImageFolder = "Default";
        }

        public LanControllerOutputElement(Output output) : this()
        {
            appObject = output;
        }

        public override void DevChanged(AppObject ob)
        {
            // Base handling runs first. The bound object is then replaced only when the Id matches
            // and IsTheSame also holds.
            base.DevChanged(ob);
            if (_AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }
    }
}
