/*
 * Shows an output device. DevChanged lets the base class react first, then swaps in the changed
 * object when it matches.
 */
using System;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class OutputElement : OnOffElement, IImages
    {
        public OutputElement()
        {
            ImagePath = "Output\\";
            ImageFolder = "Default";
        }

        public OutputElement(Output output)
            : this()
        {
            appObject = output;
        }

        public override void DevChanged(AppObject ob)
        {
            base.DevChanged(ob);

            // The object is replaced only when the Id matches and IsTheSame also accepts it.
            if (_AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }
    }
}
