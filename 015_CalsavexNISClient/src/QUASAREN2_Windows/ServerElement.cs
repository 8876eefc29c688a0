namespace Calsavex.NIS.Client.QUASAREN2_Windows
{
    /// <summary>
    /// A server the client can log in to, as listed in Config\LocalServerList.xml: its address and
    /// configuration port, and, for automatic login, the user and the MD5 of the password.
    /// </summary>
    public class ServerElement
    {
        public string Url { get; set; }

        public string ConfigurationPort { get; set; }

        public bool Autologin { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public override string ToString()
        {
            return Url + ":" + ConfigurationPort;
        }
    }
}
