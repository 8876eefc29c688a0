/*
 * Carries the new list of visual elements for an event about a type change; the list reference is
 * stored as passed in.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
    class ChangeTypeEventArgs : EventArgs
    {
        public List<VisualElement> NewVisualElements { get; private set; }

        public ChangeTypeEventArgs(List<VisualElement> visualElements) : base()
        {
            NewVisualElements = visualElements;
        }
    }
}
