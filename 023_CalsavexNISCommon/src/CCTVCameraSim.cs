/*
 * Holds the RTSP address, login and password of a simulated camera and keeps the Stream property
 * in step with the address. Every assignment to AdresRtsp recomputes Stream through SetStream.
 * CopyPropertiesFromAnother runs the base copy, then takes the address and credentials from
 * another instance of the same class, so Stream is recomputed there too. Two objects count as the
 * same only when their runtime type and Id both match.
 */
using System;
using System.Globalization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CCTVCameraSim : Stream, ISimulator, INotLicensed
    {
        #region Networking Properties

        public string Login { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Stream present on the URL.
        /// </summary>
        public string Stream { get; set; }

        /// <summary>
        /// Backing field. Set it only through AdresRtsp, or Stream will no longer match the
        /// address.
        /// </summary>
        private string adresRtsp;
        public string AdresRtsp
        {
            get { return adresRtsp; }
            set
            {
                adresRtsp = value;
                SetStream(adresRtsp);
            }
        }
        #endregion


        private void SetStream(string adresRtsp)
        {
            if (!string.IsNullOrWhiteSpace(adresRtsp))
            {
                int indexMark = adresRtsp.Trim().StartsWith("rtsp://", true, CultureInfo.CurrentCulture) ? 7 : 0;
                int firstSlash = adresRtsp.IndexOf("/", indexMark);
                Stream = adresRtsp.Substring(firstSlash + 1, adresRtsp.Length - firstSlash - 1);
            }
            else
            {
                Stream = "";
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public System.Collections.Generic.List<StateValueDouble> ListStateValueDouble { get; set; }

        /// <summary>
        /// Parameterless constructor for serializers. It leaves ListStateValueDouble null, unlike
        /// the named constructor.
        /// </summary>
        public CCTVCameraSim(){ }

        public CCTVCameraSim(string name, long parentId) : base(name, parentId)
        {
            ListStateValueDouble = new System.Collections.Generic.List<StateValueDouble>();
        }

        public CCTVCameraSim(string name, long parentId, string adresRtsp, string login, string password) : this(name, parentId)
        {
            AdresRtsp = adresRtsp;
            Login = login;
            Password = password;
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
           return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            if (anotherAppObject is CCTVCameraSim)
            {
                CCTVCameraSim anotherStream = anotherAppObject as CCTVCameraSim;
                this.AdresRtsp = anotherStream.AdresRtsp;
                this.Login = anotherStream.Login;
                this.Password = anotherStream.Password;
            }
        }
    }
}
