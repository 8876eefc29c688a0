/*
 * Groups compile-time constants under nested classes: a debug flag, display names for property
 * categories split into general, device and camera groups, and a separator string.
 */
namespace Quasaren.Common
{
    public class Const
    {
        public class QuasarenFlags
        {
            /// <summary>
            /// Because this is const, the value is copied into any code that reads it when that
            /// code is compiled, so changing it takes effect only after dependent projects are
            /// rebuilt.
            /// </summary>
            public const bool DebugPropertyShow = false;
        }
        public class QuasarenString
        {
            public class PropertyCategory
            {
                public const string text_DEBUG = "Debug properties";
                public const string text_GENERAL = "General";
                public const string text_CONFIGURATION = "Configuration";
                public const string text_STATUS = "Status information";
                public const string text_IO = "Inputs and Outputs";
                public const string text_AUTHORIZATION = "Authorization";

                public class Device
                { 
                    public const string text_CONNECTION = "Connection";
                    public const string text_PTZ_CONFIG = "PTZ";
                }

                public class Camera
                {
                    public const string text_STREAM_CONFIG = "Stream configuration";
                    public const string text_AUDIO = "Audio";
                    public const string text_VIDEO = "Video";
                }
            }

            public class Separators
            { 
                public const string WORD_OF_COLLECTION = "|";

            }

        }
    }
}
