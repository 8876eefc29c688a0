using System;

namespace Calsavex.NIS.Client.Controls
{

    /// <summary>
    /// Text and MatchCase are kept only for the Search operation. For any other operation they stay
    /// null and false.
    /// </summary>
    public class SearchEventArgs : EventArgs
    {

        private readonly SearchOperation operation;
        private readonly string text;
        private readonly bool matchCase;

        public SearchEventArgs(SearchOperation operation, string text, bool matchCase)
        {
            this.operation = operation;
            if (operation == SearchOperation.Search)
            {
                this.text = text;
                this.matchCase = matchCase;
            }
        }

        public SearchOperation Operation => operation;

        public string Text => text;

        public bool MatchCase => matchCase;

    }

}
