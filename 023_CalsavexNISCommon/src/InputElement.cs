/*
 * Shows an input device. ImagePath is set before ImageFolder so the first load reads the Input
 * folder.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class InputElement : OnOffElement, IImages
    {
        public InputElement()
        {
            ImagePath = "Input\\";
            ImageFolder = "Default";
        }

        public InputElement(Input input)
            : this()
        {
            appObject = input;
        }
    }
}
