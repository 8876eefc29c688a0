/*
 * Carries the result of a KaDe controller search: the found controller details, the controllers
 * the comparer matched, and whether a search is still running.
 */
using Calsavex.NIS.Common.Essential.Integrations.KaDe.LocalSearch;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class KaDeSearchControllerPacket
    {
        public ObservableCollection<KaDeControllerDetails> LcontsDetails;
        public List<ValbeBexIPControllerDetected> LdetectedControllers;
        public bool isSearching;
    }
}
