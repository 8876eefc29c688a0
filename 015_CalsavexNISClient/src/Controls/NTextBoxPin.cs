namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled text box for a PIN, checked by its validation logic like any NTextBox.
    /// </summary>
    public class NTextBoxPin : NTextBox
    {
        public string Password
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
