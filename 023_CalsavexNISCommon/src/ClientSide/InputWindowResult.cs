namespace Calsavex.NIS.Common.ClientSide
{
    /// <summary>
    /// What the client's input window gave back: whether it was confirmed, and the text entered.
    /// </summary>
    public class InputWindowResult
    {
        public InputWindowResult(bool dialogResult, string output)
        {
            DialogResult = dialogResult;
            Output = output;
        }

        public bool DialogResult { get; }

        public string Output { get; }
    }
}
