using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Cryptography;

namespace Quasaren.Common.Base.Password
{
    /// <summary>
    /// Password 
    /// </summary>
    [Serializable]
    public class Password
    {
        /// <summary>
        /// Holds the encoded form or the text as given, depending on the crypt flag of the last
        /// SetPassword call. It stays empty until a password is set.
        /// </summary>
        private string passwd = "";

        /// <summary>
        /// Get crypt password
        /// </summary>
        public string Passwd
        {
            get { return passwd; }
        }

        /// <summary>
        /// Set password crypted or not. (depends on param) 
        /// </summary>
        /// <param name="pass">Password to set</param>
        /// <param name="crypt">To crypt or not</param>
        public void SetPassword(string pass, bool crypt)
        {
            // CheckPassword always encodes its input, so a value stored with crypt false can only
            // match if it is already in the encoded form.
            if (crypt)
            {
                passwd = Quasaren.Common.Crypt.N_MD5.EncodePassword(pass);
            }
            else
            {
                passwd = pass;
            }
            // Raised on every call, even when the stored value is unchanged.
            OnPasswordChanged();
        }

        /// <summary>
        /// Subscribers are kept out of serialization, so a deserialized Password starts with no
        /// handlers attached.
        /// </summary>
        [field: NonSerialized]
        public event EventPasswordChange PasswordChanged;

        /// <summary>
        /// Passow changed event listner
        /// </summary>
        protected void OnPasswordChanged()
        {
            if (PasswordChanged != null)
            {
                PasswordChanged();
            }
        }

        /// <summary>
        /// Crypt password
        /// </summary>
        /// <param name="pass">Password to crypt</param>
        /// <returns>Crypted password</returns>
        public static string CryptPassword(string pass)
        {
            return Quasaren.Common.Crypt.N_MD5.EncodePassword(pass);
        }

        /// <summary>
        /// Check if password match.
        /// </summary>
        /// <param name="pass">Password</param>
        /// <returns>True if password match</returns>
        public bool CheckPassword(string pass)
        {
            string inEnc = CryptPassword(pass);
            if (inEnc == passwd)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Override to string.
        /// </summary>
        /// <returns>Cool sting of password.</returns>
        public override string ToString()
        {
            // A fixed mask, so the stored value never shows when the object is displayed as text.
            string retVal = "●●●●●●●●●●●";
            return retVal;
        }

        public delegate void EventPasswordChange();
    }

    /// <summary>
    /// Password editor
    /// </summary>
    public class PasswordChangeEditor : UITypeEditor
    {
        private PasswordChangeControls ui = null;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider sp, object value)
        {
            IWindowsFormsEditorService svc = (IWindowsFormsEditorService)sp.GetService(typeof(IWindowsFormsEditorService));

            // Without the editor service there is no drop-down host, so the value is returned
            // untouched.
            if (svc == null)
            {
                return value;
            }

            // A null value passes this cast and a non-Password value throws InvalidCastException.
            Password pass = (Password)value;
            ui = new PasswordChangeControls();
            ui.Pass = pass;


            ui.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            // DropDownControl blocks until the drop-down closes. The same instance handed to the
            // control is then returned.
            svc.DropDownControl(ui);


            return pass;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
    
}
