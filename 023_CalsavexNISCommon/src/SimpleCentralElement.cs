/*
 * Shows a central station with the images in the Central folder, registering only the noCom and
 * normal keys. The second constructor binds the element to a given system.
 */
namespace Calsavex.NIS.Common
{	
    public class SimpleCentralElement : CentralElement
    {
        public SimpleCentralElement()
        {
            ImagePath = "Central\\";
            ImageFolder = "Default";
        }
        public SimpleCentralElement(CommonSystem central) : this()
        {
            appObject = central;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
        }     
    }
}
