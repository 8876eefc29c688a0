/*
 * A named, identifiable display element with two colours and their opacities, a flashing flag with
 * an interval, a monitor number, and either a mouse reaction or a link id. Colours are kept as
 * #AARRGGBB strings, which serialize. The Color properties convert to and from those strings and
 * are skipped by XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VirtualZoneComposition : IOwner, IElement, IIdentifiable
    {
        private ClientType owner;
        public VirtualZoneComposition()
        {
        }
        /// <summary>
        /// Takes the new name and a fresh id, and copies the visual, reaction and link settings
        /// from copy. The reaction id list comes from Cloner.CloneBinary rather than being assigned
        /// by reference. Owner is not copied.
        /// </summary>
        public VirtualZoneComposition(string name, VirtualZoneComposition copy)
        {
            Name = name;
            Id = Kernel.GetNewId();
            BasicColor = copy.BasicColor;
            Flashing = copy.Flashing;
            Interval = copy.Interval;
            OpacityBasicColor = copy.OpacityBasicColor;
            SecondColor = copy.SecondColor;
            OpacitySecondColor = copy.OpacitySecondColor;
            MouseReactionId = copy.MouseReactionId;
            MouseReactionListId = Cloner.CloneBinary<List<long>>(copy.MouseReactionListId);
            MonitorNb = copy.MonitorNb;
            LinkId = copy.LinkId;
            linskInsteadOfReaction = copy.linskInsteadOfReaction;
        }
        public VirtualZoneComposition(string name)
        {
            BasicColor = Colors.Red;
            Flashing = false;
            Interval = 1;
            OpacityBasicColor = 1;
            SecondColor = Colors.White;
            Id = Kernel.GetNewId();
            Owner = ClientInfo.AppClientType;
            // The id is appended to the name, so name "Zone" with id 42 gives "Zone42".
            Name = name + Id;
            OpacitySecondColor = 1;
            MouseReactionId = 0;
            MouseReactionListId = new List<long>();
            MonitorNb = 1;
        }

        public string Name { get; set; }
        public long Id { get; set; }
        public ClientType Owner { get => owner; set => owner = value; }
        public override string ToString() { return Name; }
        public string BasicColorStr { get; set; }
        [XmlIgnore]
        public Color BasicColor
        {
            get
            {
                try
                {
                    // A null or unparsable string, such as the null one left by the parameterless
                    // constructor, ends in the catch, which logs the error and falls through to
                    // black.
                    return (Color)ColorConverter.ConvertFromString(BasicColorStr);
                }
                catch(Exception exc)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("Colour convertor: ", exc);
                }
                // FromRgb sets alpha to 255, so the fallback is opaque black.
                return Color.FromRgb(0, 0, 0);

            }
            set
            {
                // Writes alpha, red, green and blue as two hex digits each, so opaque red becomes
                // #FFFF0000, which the getter parses back.
                BasicColorStr = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", value.A, value.R, value.G, value.B);
            }
        }
        public double OpacityBasicColor { get; set; }
        public string SecondColorStr { get; set; }
        [XmlIgnore]
        public Color SecondColor
        {
            get
            {
                try
                {
                    return (Color)ColorConverter.ConvertFromString(SecondColorStr);
                }
                catch (Exception exc)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("Colour convertor: ", exc);
                }
                return Color.FromRgb(0, 0, 0);
            }
            set
            {
                SecondColorStr = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", value.A, value.R, value.G, value.B);
            }
        }
        public double OpacitySecondColor { get; set; }
        public double Interval { get; set; }
        public bool Flashing { get; set; }

        public bool linskInsteadOfReaction { get; set; }
        public long LinkId { get; set; }
        public int MonitorNb { get; set; }


        public long MouseReactionId { get; set; }
        public List<long> MouseReactionListId { get; set; }
    }
}
