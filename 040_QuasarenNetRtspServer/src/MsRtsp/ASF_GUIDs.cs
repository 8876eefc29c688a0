/*
 * GUID constants that identify ASF objects, grouped by where an object may appear: at top level,
 * inside the header, inside the header extension, or as stream-type values. ASF_Object.ToBinary
 * writes an object's GUID with Guid.ToByteArray. That call emits the first three groups of the
 * string form in little-endian order and the last eight bytes as written, so these strings are in
 * the usual hyphenated text form rather than wire byte order.
 */
using System;

namespace Quasaren.Net.RtspServer.MsRtsp
{
    /// <summary>
    /// Guid cannot be a const, so each value is a static readonly field. The Guid constructor
    /// parses it once, when the class is initialized.
    /// </summary>
    public static class ASF_GUIDs
    {
        /// <summary>
        /// top-level GUIDS
        /// </summary>
        public static readonly Guid ASF_Header_Object = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
        /// <summary>
        /// ASF_HeaderObject sets no ObjectId of its own; ASF_Header_Object just above is the
        /// matching value to give it through the ObjectId setter.
        /// </summary>
        public static readonly Guid ASF_Data_Object = new Guid("75B22636-668E-11CF-A6D9-00AA0062CE6C");
        /// <summary>
        /// A malformed string here would throw FormatException during type initialization, and
        /// every later access to this class would then fail with TypeInitializationException.
        /// </summary>
        public static readonly Guid ASF_Simple_Index_Object = new Guid("33000890-E5B1-11CF-89F4-00A0C90349CB");
        public static readonly Guid ASF_Index_Object = new Guid("D6E229D3-35DA-11D1-9034-00A0C90349BE");
        public static readonly Guid ASF_Media_Object_Index_Object = new Guid("FEB103F8-12AD-4C64-840F-2A1D2F7AD48C");
        public static readonly Guid ASF_Timecode_Index_Object = new Guid("3CB73FD0-0C4A-4803-953D-EDF7B6228F0C");
        /// <summary>
        /// The nested static classes only group names. A value is reached as, for example,
        /// ASF_GUIDs.HeaderObject.ASF_File_Properties_Object.
        /// </summary>
        public static class HeaderObject
        {
            /// <summary>
            /// ASF_FilePropObject also leaves ObjectId to its public setter, so this is the value
            /// to assign for a file properties object.
            /// </summary>
            public static readonly Guid ASF_File_Properties_Object = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365");
            public static readonly Guid ASF_Stream_Properties_Object = new Guid("B7DC0791-A9B7-11CF-8EE6-00C00C205365");
            /// <summary>
            /// The identifiers for objects nested inside a header extension object are kept in
            /// HeaderExtensionObject below.
            /// </summary>
            public static readonly Guid ASF_Header_Extension_Object = new Guid("5FBF03B5-A92E-11CF-8EE3-00C00C205365");
            public static readonly Guid ASF_Codec_List_Object = new Guid("86D15240-311D-11D0-A3A4-00A0C90348F6");
            public static readonly Guid ASF_Script_Command_Object = new Guid("1EFB1A30-0B62-11D0-A39B-00A0C90348F6");
            public static readonly Guid ASF_Marker_Object = new Guid("F487CD01-A951-11CF-8EE6-00C00C205365");
            public static readonly Guid ASF_Bitrate_Mutual_Exclusion_Object = new Guid("D6E229DC-35DA-11D1-9034-00A0C90349BE");
            public static readonly Guid ASF_Error_Correction_Object = new Guid("75B22635-668E-11CF-A6D9-00AA0062CE6C");
            public static readonly Guid ASF_Content_Description_Object = new Guid("75B22633-668E-11CF-A6D9-00AA0062CE6C");
            public static readonly Guid ASF_Extended_Content_Description_Object = new Guid("D2D0A440-E307-11D2-97F0-00A0C95EA850");
            public static readonly Guid ASF_Content_Branding_Object = new Guid("2211B3FA-BD23-11D2-B4B7-00A0C955FC6E");
            public static readonly Guid ASF_Stream_Bitrate_Properties_Object = new Guid("7BF875CE-468D-11D1-8D82-006097C9A2B2");
            public static readonly Guid ASF_Content_Encryption_Object = new Guid("2211B3FB-BD23-11D2-B4B7-00A0C955FC6E");
            public static readonly Guid ASF_Extended_Content_Encryption_Object = new Guid("298AE614-2622-4C17-B935-DAE07EE9289C");
            public static readonly Guid ASF_Digital_Signature_Object = new Guid("2211B3FC-BD23-11D2-B4B7-00A0C955FC6E");
            public static readonly Guid ASF_Padding_Object = new Guid("1806D474-CADF-4509-A4BA-9AABCB96AAE8");
        }
        /// <summary>
        /// header extention objects
        /// </summary>
        public static class HeaderExtensionObject
        {
            /// <summary>
            /// These apply only to objects found inside the header extension object, not to
            /// top-level or plain header objects.
            /// </summary>
            public static readonly Guid ASF_Extended_Stream_Properties_Object = new Guid("14E6A5CB-C672-4332-8399-A96952065B5A");
            public static readonly Guid ASF_Advanced_Mutual_Exclusion_Object = new Guid("A08649CF-4775-4670-8A16-6E35357566CD");
            public static readonly Guid ASF_Group_Mutual_Exclusion_Object = new Guid("D1465A40-5A79-4338-B71B-E36B8FD6C249");
            public static readonly Guid ASF_Stream_Prioritization_Object = new Guid("D4FED15B-88D3-454F-81F0-ED5C45999E24");
            public static readonly Guid ASF_Bandwidth_Sharing_Object = new Guid("A69609E6-517B-11D2-B6AF-00C04FD908E9");
            public static readonly Guid ASF_Language_List_Object = new Guid("7C4346A9-EFE0-4BFC-B229-393EDE415C85");
            public static readonly Guid ASF_Metadata_Object = new Guid("C5F8CBEA-5BAF-4877-8467-AA8C44FA4CCA");
            public static readonly Guid ASF_Metadata_Library_Object = new Guid("44231C94-9498-49D1-A141-1D134E457054");
            public static readonly Guid ASF_Index_Parameters_Object = new Guid("D6E229DF-35DA-11D1-9034-00A0C90349BE");
            public static readonly Guid ASF_Media_Object_Index_Parameters_Object = new Guid("6B203BAD-3F11-48E4-ACA8-D7613DE2CFA7");
            public static readonly Guid ASF_Timecode_Index_Parameters_Object = new Guid("F55E496D-9797-4B5D-8C8B-604DFE9BFB24");
            public static readonly Guid ASF_Compatibility_Object = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
            public static readonly Guid ASF_Advanced_Content_Encryption_Object = new Guid("43058533-6981-49E6-9B74-AD12CB86D58C");
        }
        /// <summary>
        /// Stream object GUIDs
        /// </summary>
        public static class StreamPropertiesObject
        {
            /// <summary>
            /// Stream-type values, distinct from object identifiers: they describe what a stream
            /// carries rather than which object is being read.
            /// </summary>
            public static readonly Guid ASF_Audio_Media = new Guid("F8699E40-5B4D-11CF-A8FD-00805F5C442B");
            public static readonly Guid ASF_Video_Media = new Guid("BC19EFC0-5B4D-11CF-A8FD-00805F5C442B");
            public static readonly Guid ASF_Command_Media = new Guid("59DACFC0-59E6-11D0-A3AC-00A0C90348F6");
            public static readonly Guid ASF_JFIF_Media = new Guid("B61BE100-5B4E-11CF-A8FD-00805F5C442B");
            public static readonly Guid ASF_Degradable_JPEG_Media = new Guid("35907DE0-E415-11CF-A917-00805F5C442B");
            public static readonly Guid ASF_File_Transfer_Media = new Guid("91BD222C-F21C-497A-8B6D-5AA86BFC0185");
            public static readonly Guid ASF_Binary_Media = new Guid("3AFB65E2-47EF-40F2-AC2C-70A90D71D343");
            public static readonly Guid ASF_Web_Stream_Media_Subtype = new Guid("776257D4-C627-41CB-8F81-7AC7FF1C40CC");
            public static readonly Guid ASF_Web_Stream_Format = new Guid("DA1E6B13-8359-4050-B398-388E965BF00C");
        }
    }
}
