
namespace IntegrationsCommunication.REST.KantechCommunication
{
    /// <summary>
    /// helper property for the kantech request builder to know which version it should
    /// build the URL with
    /// some content building are impossible with some version of smartlink
    /// </summary>
    [System.Serializable]
    public class KantechRestSmartlinkVersion
    {
        private System.Version smartlinkVersion;

        /// <summary>
        /// constructor used to create 7.30 content builder by default
        /// </summary>
        public KantechRestSmartlinkVersion()
        {
            // Without a version string, 7.30 is assumed.
            this.smartlinkVersion = new System.Version("7.30");
        }

        /// <summary>
        /// constructor with smartlink version as arg
        /// </summary>
        /// <param name="ver"></param>
        public KantechRestSmartlinkVersion(string ver)
        {
            // System.Version throws on null or on text that is not a dotted number, such as "7";
            // at least major.minor is needed.
            this.smartlinkVersion = new System.Version(ver);
        }

        /// <summary>
        /// smartlink version that the builder is using
        /// </summary>
        public System.Version SmartlinkVersion
        {
            get { return this.smartlinkVersion; }
        }

        /// <summary>
        /// notifies that the person should build under kantech version 7.11
        /// that type of calls under features are commant that are format
        /// have the body in XML and must be build other way
        /// 7.30 only supports JSON body content types for message
        /// if it happens again, we may need to extract all XML body content types call to a seperate process that supports that
        /// </summary>
        public bool IsOlderOrEqualThan711
        {
            // With System.Version, "7.11.0" is greater than "7.11", because a missing part counts
            // as lower, so only major and minor are compared here.
            get { return new System.Version(this.SmartlinkVersion.Major, this.SmartlinkVersion.Minor) <= new System.Version("7.11"); }
        }

        public bool IsOlderThan730
        {
            get { return this.SmartlinkVersion < new System.Version("7.30"); }
        }


        /// <summary>
        /// smartlink sw lower than 7.0 not supported anymore as of atll_1 release 21-11-2018
        /// </summary>
        public bool IsEarlierThan7
        {
            // This uses <, so exactly 7.0 is not earlier than 7 and only
            // IsVersion7 is true for it.
            get { return this.SmartlinkVersion < new System.Version("7.0"); }
        }

        /// <summary>
        /// smartlink v7 is being used
        /// </summary>
        public bool IsVersion7
        {
            // The bounds are half-open: 7.0 up to but not including 8.0, so both IsVersion7 and
            // IsVersion8 are false for 9.0 or higher.
            get { return this.SmartlinkVersion >= new System.Version("7.0") && this.SmartlinkVersion < new System.Version("8.0"); }
        }

        /// <summary>
        /// smartlink v8  is being used
        /// </summary>
        public bool IsVersion8
        {
            get { return this.SmartlinkVersion >= new System.Version("8.0") && this.SmartlinkVersion < new System.Version("9.0"); }
        }

        public bool CanUseDateAndTimeFormat
        {
            // Any version from 8.0 up, with no upper bound, can use the date and time format.
            get { return this.SmartlinkVersion >= new System.Version("8.0"); }
        }
    }
}
