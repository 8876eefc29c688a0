/*
 * Sound choices from None 0 to File 3, with XmlIgnore aliases.
 */
namespace Calsavex.NIS.Common
{
   public enum Voice
   {
      None = 0,
      Gong = 1,
      Other = 2,
      File = 3,
      [System.Xml.Serialization.XmlIgnore] Speech = Other,
      [System.Xml.Serialization.XmlIgnore] CustomVoice = Other,
      [System.Xml.Serialization.XmlIgnore] Audio = File,
      [System.Xml.Serialization.XmlIgnore] OriginalSound = Gong,
      /// <summary>
      /// Default is set explicitly to 4, and Always is its alias. OriginalSound is an alias of Gong
      /// 1.
      /// </summary>
      Default = 4,
      [System.Xml.Serialization.XmlIgnore] Always = Default
   }
}
