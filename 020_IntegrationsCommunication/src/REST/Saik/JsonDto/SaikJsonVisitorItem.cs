/*
 * Maps Saik visitor records to JSON through Newtonsoft.Json. The visitor item carries contact,
 * document, reservation, key, payment and validity fields. A smaller request class reuses nine of
 * those wire names. Neither class has logic, so absent fields keep 0, false or null.
 */
using Newtonsoft.Json;
using System;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    [Serializable]
    public class SaikJsonVisitorItem
    {
        public SaikJsonVisitorItem()
        {

        }

        /// <summary>
        /// Property names mix styles, but only the JsonProperty strings decide the wire names, so
        /// renaming a C# property leaves the JSON unchanged.
        /// </summary>
        [JsonProperty("access_mask")]
        public int access_mask { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("available_floors")]
        public string AvailableFloors { get; set; }

        [JsonProperty("bluetooth_code")]
        public string BluetoothCode { get; set; }

        [JsonProperty("card_number")]
        public string CardNumber { get; set; }

        [JsonProperty("comments")]
        public string comments { get; set; }

        [JsonProperty("company")]
        public string company { get; set; }

        [JsonProperty("count")]
        public int count { get; set; }

        [JsonProperty("date_from")]
        public string DateFrom { get; set; }

        [JsonProperty("date_to")]
        public string DateTo { get; set; }

        [JsonProperty("document_number")]
        public string document_number { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// ext_id and ext_id2 are strings here, whereas the request class below maps ext_id to an
        /// int.
        /// </summary>
        [JsonProperty("ext_id")]
        public string ext_id { get; set; }

        [JsonProperty("ext_id2")]
        public string ext_id2 { get; set; }

        [JsonProperty("gsm_number")]
        public string gsm_number { get; set; }

        [JsonProperty("guest_id")]
        public int GuestId { get; set; }

        [JsonProperty("guest_parent_id")]
        public int GuestParentId { get; set; }

        [JsonProperty("guest_type")]
        public int guest_type { get; set; }

        [JsonProperty("id_barrier_key")]
        public int id_barrier_key { get; set; }

        [JsonProperty("id_group_keys")]
        public int id_group_keys { get; set; }

        [JsonProperty("id_ref_employee")]
        public int id_ref_employee { get; set; }

        [JsonProperty("import_date")]
        public string import_date { get; set; }

        [JsonProperty("inviting")]
        public string inviting { get; set; }

        [JsonProperty("is_confirmed")]
        public bool is_confirmed { get; set; }

        [JsonProperty("key_id")]
        public int KeyId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("name2")]
        public string Name2 { get; set; }

        [JsonProperty("payment_id")]
        public int payment_id { get; set; }

        [JsonProperty("reservation_id")]
        public int reservation_id { get; set; }

        [JsonProperty("reservation_line_id")]
        public int reservation_line_id { get; set; }

        /// <summary>
        /// JSON status maps to GuestStatus here but to status in the request class.
        /// </summary>
        [JsonProperty("status")]
        public int GuestStatus { get; set; }
    }

    /// <summary>
    /// Nothing in this class leaves a property out of the JSON, so under default Newtonsoft
    /// settings unset ints are sent as 0 and unset strings as null.
    /// </summary>
    [Serializable]
    public class SaikJsonGuestAddRequest
    {
        public SaikJsonGuestAddRequest()
        {

        }

        [JsonProperty("date_from")]
        public string DateFrom { get; set; }

        [JsonProperty("date_to")]
        public string DateTo { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// An int, so a visitor item's string ext_id must be converted before it can be set here.
        /// </summary>
        [JsonProperty("ext_id")]
        public int externallId { get; set; }

        [JsonProperty("guest_type")]
        public int GuestType { get; set; }

        [JsonProperty("key_id")]
        public int KeyId { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("name2")]
        public string name2 { get; set; }

        [JsonProperty("status")]
        public int status { get; set; }
    }
}
