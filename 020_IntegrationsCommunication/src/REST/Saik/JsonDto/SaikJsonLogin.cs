/*
 * Defines the JSON bodies of the Saik login exchange. The request holds a login and a password.
 * The response holds the user's access level, per-area access flags, user and company names,
 * server language and version, and a token string. Both classes map fields by JsonProperty name
 * through Newtonsoft.Json and carry no logic, so missing response fields take their defaults of 0,
 * false or null.
 */
using System;
using Newtonsoft.Json;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    [Serializable]
    public class SaikJsonLogin
    {
        public SaikJsonLogin() { }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }

    [Serializable]
    public class SaikJsonLoginResponse
    {
        public SaikJsonLoginResponse() { }


        /// <summary>
        /// Access is an integer level, separate from the boolean flags that follow; any flag absent
        /// from the response stays false.
        /// </summary>
        [JsonProperty("access")]
        public int Access { get; set; }

        [JsonProperty("access_admin")]
        public bool AdminAccess { get; set; }

        [JsonProperty("alarm_access")]
        public bool AlarmAccess { get; set; }

        [JsonProperty("download_access")]
        public bool DownloadAccess { get; set; }

        [JsonProperty("editor_access")]
        public bool EditorAccess { get; set; }

        [JsonProperty("hommatic_access")]
        public bool HommaticAccess { get; set; }

        [JsonProperty("options_access")]
        public bool OptionsAccess { get; set; }

        [JsonProperty("report_access")]
        public bool ReportAccess { get; set; }

        [JsonProperty("reservations_access")]
        public bool ReservationsAccess { get; set; }

        [JsonProperty("rooms_access")]
        public bool RoomsAccess { get; set; }

        [JsonProperty("time_synchro_access")]
        public bool TimesynchroAccess { get; set; }

        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("server_language")]
        public string ServerLanguage { get; set; }

        [JsonProperty("server_version")]
        public string ServerVersion { get; set; }

        /// <summary>
        /// Kept as the raw string the server returned; nothing here checks or decodes it.
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }

        [JsonProperty("company_name")]
        public string CompanyName { get; set; }

    }
}
