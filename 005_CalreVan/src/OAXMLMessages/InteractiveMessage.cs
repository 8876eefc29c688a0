/*
 * Defines the XML shape of an interactive message for XmlSerializer. The root class holds a
 * Message plus repeated Update, Reminder and Option elements. Each Option carries On_selection
 * blocks that describe what follows when the option is picked. The nested classes (image, file
 * URL, layout, user response, call number) only mirror child elements, so renaming a property is
 * harmless but changing an XmlElement name changes the XML that is written and read. The root
 * class reports its kind through MessageEnumType, which is excluded from the XML, and it is the
 * only type in this file derived from OAPServiceBody.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace CalreVan.OAXMLMessages
{
    [Serializable()]
    [XmlRoot(ElementName = "Interactive_Message")]
    public class InteractiveMessage : OAPServiceBody
    {
        public InteractiveMessage()
        {
            // Options starts as an empty list so callers can add to it at once, and an empty list
            // writes no Option elements. Message, Updates and Reminders stay null until they are
            // set.
            this.Options = new List<Option>();
        }

        [XmlElement("Message")]
        public Message Message { get; set; }
        

        /// <summary>
        /// A list marked with XmlElement is written as repeated Update elements directly under the
        /// root, with no wrapping element, and a null list writes none.
        /// </summary>
        [XmlElement("Update")]
        public List<Update> Updates { get; set; }
        [XmlElement("Reminder")]
        public List<Reminder> Reminders { get; set; }

        public bool ShouldSerialzieUpdates() => this.Updates != null;
        public bool ShouldSerialzieReminders() => this.Reminders != null;


        [XmlElement("Sticky_mode")]
        public IMStickyMode StickyMode { get; set; }

        [XmlElement("Option")]
        public List<Option> Options { get; set; }

        /// <summary>
        /// XmlIgnore keeps the message kind out of the XML, because it is a fixed value read by
        /// code rather than data.
        /// </summary>
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.Interactive_Message;

        public bool ShouldSerialzieOptions() => this.Options != null;
    }

    [Serializable()]
    public class Option
    {
        [XmlElement("ID")]
        public int ID { get; set; }
        [XmlElement("List_order")]
        public int ListOrder { get; set; }
        [XmlElement("Display_layer")]
        public int DisplayLayer { get; set; }
        /// <summary>
        /// Button text to be shown to the user, GUI
        /// </summary>
        [XmlElement("Text")]
        public string Text { get; set; }
        [XmlElement("Function_key_ID")]
        public string FunctionKey { get; set; }
        [XmlElement("Call_request_number")]
        public string Call_request_number { get; set; }
        [XmlElement("Call_request_number_prefix")]
        public string CallRequestNumberPrefix { get; set; }
        [XmlElement("Ack_type")]
        public string AckType { get; set; }
        /// <summary>
        /// Several On_selection elements may follow each other inside one Option, and each one is
        /// read into its own list entry.
        /// </summary>
        [XmlElement("On_selection")]
        public List<OptionOn_selection> OnSelection { get; set; }
    }

    [Serializable()]
    public class OptionOn_selection
    {
        public OptionOn_selection()
        {
            // These defaults are written on every On_selection unless they are overwritten,
            // because these int properties have no ShouldSerialize method. For example, a fresh
            // instance writes New_time_to_live as 200 and New_priority as 1.
            this.New_time_to_live = 200;
            this.New_priority = 1;
            this.Show_next_layer = 1;
            this.Erase_option = 1;
            this.Enable_option = 1;
            this.Unmark_option = 1;
            // Close_message and Erase_message start as empty objects, so each is written as an
            // empty element until it is set to null.
            this.Close_message = new OnSelectionCloseMessage();
            this.Erase_message = new OnSelectionEraseMessage();
        }
        [XmlElement("Data_response")]
        public string DataResponse { get; set; }
        [XmlElement("User_response")]
        public List<OptionOn_selectionUser_response> User_response { get; set; }
        [XmlElement("Call_number")]
        public List<OptionOn_selectionCall_number> Call_number { get; set; }

        [XmlElement("Call_disconnect_data")]
        public string Call_disconnect_data { get; set; }

        /// <summary>
        /// GUI BUTTON TEXT
        /// </summary>
        [XmlElement("Display_text")]
        public string DisplayText { get; set; }
        [XmlElement("New_time_to_live")]
        public int New_time_to_live { get; set; }
        [XmlElement("New_priority")]
        public int New_priority { get; set; }
        [XmlElement("Show_next_layer")]
        public int Show_next_layer { get; set; }
        [XmlElement("Sticky_mode")]
        public IMStickyMode Sticky_mode { get; set; }
        [XmlElement("Close_message")]
        public OnSelectionCloseMessage Close_message { get; set; }
        [XmlElement("Erase_message")]
        public OnSelectionEraseMessage Erase_message { get; set; }
        [XmlElement("Erase_option")]
        public int Erase_option { get; set; }
        /// <summary>
        /// Properties typed as object are written only when they are not null, so leaving one null
        /// omits its element.
        /// </summary>
        [XmlElement("Disable_option")]
        public object Disable_option { get; set; }
        [XmlElement("Enable_option")]
        public int Enable_option { get; set; }
        [XmlElement("Mark_option")]
        public object Mark_option { get; set; }
        [XmlElement("Unmark_option")]
        public int Unmark_option { get; set; }
        [XmlElement("Data_response_address")]
        public string Data_response_address { get; set; }

        [XmlElement("Call_request")]
        public object Call_request { get; set; }


        [XmlElement("Disconnect_call")]
        public object Disconnect_call { get; set; }

        [XmlElement("Uri")]
        public string Uri { get; set; }

        [XmlElement("Image")]
        public OnSelection_Image Image { get; set; }
        /// <summary>
        /// Image is written only when it is set, so an On_selection without a picture has no Image
        /// element.
        /// </summary>
        public bool ShouldSerializeImage() => this.Image != null;
    }

    /// <summary>
    /// Holds the Url element inside File: a source string plus format, version and cache time
    /// numbers, with Preload omitted while it is null.
    /// </summary>
    [Serializable()]
    public class OnSelection_ImageFileUrl
    {
        public OnSelection_ImageFileUrl() { }

        [XmlElement("Source")]
        public string Source { get; set; }

        [XmlElement("Param_format")]
        public int ParamFormat { get; set; }

        [XmlElement("Param_version")]
        public int ParamVersion { get; set; }

        [XmlElement("Cache_time")]
        public int CacheTime { get; set; }

        [XmlElement("Preload")]
        public object Preload { get; set; }
    }
    [Serializable()]
    public class OnSelection_ImageFile
    {
        public OnSelection_ImageFile()
        {
        }

        [XmlElement("Url")]
        public OnSelection_ImageFileUrl Url { get; set; }
    }
    [Serializable()]
    public class OnSelection_Image
    {
        public OnSelection_Image()
        {
        }

        [XmlElement("Caption")]
        public string Caption { get; set; }

        [XmlElement("File")]
        public OnSelection_ImageFile File { get; set; }

        [XmlElement("Ignore_aspect_ratio")]
        public object IgnoreAspectRatio { get; set; }

        [XmlElement("Min_width")]
        public int MinWidth { get; set; }

        [XmlElement("Max_width")]
        public int MaxWidth { get; set; }

        /// <summary>
        /// The XML names are spelled Min_heigth and Max_heigth. XML that spells them any other way
        /// is not matched, which leaves both values at 0.
        /// </summary>
        [XmlElement("Min_heigth")]
        public int MinHeigth { get; set; }

        [XmlElement("Max_heigth")]
        public int MaxHeight { get; set; }

        [XmlElement("Layout")]
        public OnSection_ImageLayout Layout { get; set; }
    }
    [Serializable()]
    public class OnSection_ImageLayout
    {
        public OnSection_ImageLayout()
        {
        }
        [XmlElement("Halign")]
        public string Halign { get; set; }
        [XmlElement("Valign")]
        public string Valign { get; set; }
    }
    /// <summary>
    /// One User_response entry holds the expected data type and the label shown with it.
    /// </summary>
    [Serializable()]
    public class OptionOn_selectionUser_response
    {
        [XmlElement("Data_type")]
        public UserResponseDataType Data_type { get; set; }
        [XmlElement("Text_label")]
        public string Text_label { get; set; }
    }
    /// <summary>
    /// One Call_number entry holds the call method, the microphone mode, and digits with a prefix.
    /// Digits and prefix are strings, so leading zeros are kept.
    /// </summary>
    [Serializable()]
    public class OptionOn_selectionCall_number
    {
        [XmlElement("Method")]
        public OptionOnSelectionCallNumberMethod Method { get; set; }
        [XmlElement("Microphone_mode")]
        public OptionOnSelectionMicrophoneMode Microphone_mode { get; set; }
        [XmlElement("Digits")]
        public string Digits { get; set; }
        [XmlElement("Prefix")]
        public string Prefix { get; set; }

    }
    [Serializable()]
    public class Update
    {
        [XmlElement("Method")]
        public IMMethod Method { get; set; }
        [XmlElement("Request_status")]
        public IMRequestStatus Request_status { get; set; }
    }
    /// <summary>
    /// Attention and Session are plain ints, so both are always written, as 0 when they are unset.
    /// </summary>
    [Serializable()]
    public class Reminder
    {
        [XmlElement("Attention")]
        public int Attention { get; set; }
        [XmlElement("Session")]
        public int Session { get; set; }
    }


    /// <summary>
    /// These are empty marker classes: an instance is written as an element with no content, so
    /// only whether the element is present carries information.
    /// </summary>
    [Serializable()]
    public class OnSelectionCloseMessage {
        public OnSelectionCloseMessage()
        {

        }
    }

    [Serializable()]
    public class OnSelectionEraseMessage
    {
        public OnSelectionEraseMessage()
        {

        }
    }
}
