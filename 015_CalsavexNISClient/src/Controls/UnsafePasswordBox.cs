namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A text box for a code that is edited in the open (a card's keypad code), so the card
    /// format handlers can rewrite it as text.
    /// </summary>
    public class UnsafePasswordBox : NTextBox
    {
        public string Password
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
