/*
 * A Person subtype for cardholders mirrored from the remote card store, with a modification flag,
 * a picture-deleted flag, card options and GoPass settings. The password is stored encrypted:
 * Password prefers a plain value, otherwise decrypts PasswordEncrypted, and writing it keeps only
 * the encrypted form.
 */
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using Kantech.Enumeration;
using Logs;
using Logs.Enum;
using Newtonsoft.Json;
using Calsavex.NIS.Common.Essential.AccessControl.Helpers;
using Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards;
using Calsavex.NIS.Common.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using Image = System.Drawing.Image;

namespace Calsavex.NIS.Common.Essential.AccessControl
{
    [Seldelor.Utilities.Serializer(typeof(Seldelor.Utilities.XmlSerializerImpl))]
    [Serializable()]
    public class KantechRestPerson : Person
    {
        public KantechRestPersonModified Changed { get; set; }

        /// <summary>
        /// Resets Changed to UNMODIFIED; KantechRestServer calls it on each newly created person
        /// before filling it from a card record.
        /// </summary>
        public void InitFields()
        {
            Changed = KantechRestPersonModified.UNMODIFIED;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so any reference-type members (lists, nested
        /// objects) are shared between the clone and the original; editing them through one is seen
        /// through the other.
        /// </summary>
        public override object Clone()
        {

            return this.MemberwiseClone();

        }

        /// <summary>
        /// Set on the client side to ask ModifyCardNEW to clear the remote picture when no new
        /// picture path is given.
        /// </summary>
        public bool PictureDeleted { get; set; }

        #region Properties

        public string Pov { get; set; }

        //card stuff


        public bool DisablePassback { get; set; }

        public bool AllowMultiSwipe { get; set; }

        public bool SendGoPassEmailNotification { get; set; }

        public bool EnableGoPass { get; set; }
        public int ExtensionCount { get; set; }

        public bool DefaultDate { get; set; }

        public string PasswordEncrypted { get; set; }

        public string PlainPassword { get; set; }
        #endregion Properties

        /// <summary>
        /// Reading: a non-empty PlainPassword is returned as is; an empty PasswordEncrypted gives
        /// an empty string; otherwise the decrypted value, or an empty string if decryption throws.
        /// Writing null or empty clears PasswordEncrypted, a failed encryption clears it as well,
        /// and PlainPassword is blanked in every case.
        /// </summary>
        public string Password
        {
            get
            {
                if (!string.IsNullOrEmpty(PlainPassword))
                {
                    return PlainPassword;
                }
                if (string.IsNullOrEmpty(PasswordEncrypted))
                    return "";

                try
                {
                    return Seldelor.Utilities.SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                }
                catch
                {
                    return "";
                }

            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    PasswordEncrypted = "";
                }
                else
                {
                    try
                    {
                        PasswordEncrypted = Seldelor.Utilities.SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        PasswordEncrypted = "";
                    }
                }

                // Clear the plain password to ensure it's not serialized
                PlainPassword = "";
            }
        }
    }
}
