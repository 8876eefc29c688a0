/*
 * Classifies raw response text by the closing XML tag it ends with, and maps between picture file
 * extensions, picture-type codes and image MIME types. The three Is... checks look only at the end
 * of the string. Any leading text or attributes are ignored, but a trailing newline or space after
 * the tag makes the check false. GetPictureType turns an extension such as ".PNG" into the code
 * "PNG", and GetImageContentTypes turns that code into "image/png". Both fall back to the BMP
 * values when nothing matches.
 */
using System;

namespace IntegrationsCommunication.REST.KantechCommunication
{
    public class KantechHelper
    {
        //determines if the error in xml format has a standard fault error
        public static Boolean IsStandardFaultError(string xml)
        {
            return xml.EndsWith("</StandardFault>");
        }

        //determines if the xml is a friendly error code text
        public static Boolean IsFriendlyErrorCodeText(string xml)
        {
            return xml.EndsWith("</FriendlyErrorCodeText>");
        }

        public static Boolean IsServiceCommandResultInfo(string xml)
        {
            return xml.EndsWith("</ServiceCommandResultInfo>");
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "png" or "Png" matches nothing and returns the
        /// "image/bmp" default. Callers should pass the upper-case codes produced by
        /// GetPictureType.
        /// </summary>
        public static string GetImageContentTypes(string data)
        {
            string contentTypes = "image/bmp";

            if (data == "BMP")
            {
                contentTypes = "image/bmp";
            }
            else if (data == "GIF")
            {
                contentTypes = "image/gif";
            }
            else if (data == "JPG")
            {
                // "JPG" and "JPEG" are separate codes here and give different strings, "image/jpg"
                // and "image/jpeg".
                contentTypes = "image/jpg";
            }
            else if (data == "JPEG")
            {
                contentTypes = "image/jpeg";
            }
            else if (data == "PNG")
            {
                contentTypes = "image/png";
            }
            else if (data == "TIFF")
            {
                contentTypes = "image/tiff";
            }

            return contentTypes;
        }

        public static string GetPictureType(string extension)
        {
            // The comparison ignores case but is otherwise exact, so ".tif" falls back to "BMP".
            string pictureType = "BMP";
            // A null extension stays null, matches none of the branches, and returns the "BMP"
            // default without throwing.
            extension = extension?.ToLowerInvariant();


            if (extension == ".bmp")
            {
                pictureType = "BMP";
            }
            else if (extension == ".png")
            {
                pictureType = "PNG";
            }
            else if (extension == ".jpg")
            {
                pictureType = "JPG";
            }
            else if (extension == ".jpeg")
            {
                pictureType = "JPEG";
            }
            else if (extension == ".gif")
            {
                pictureType = "GIF";
            }
            else if (extension == ".tiff")
            {
                pictureType = "TIFF";
            }

            return pictureType;
        }
    }
}
