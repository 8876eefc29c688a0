using Calsavex.NIS.Common.CardFormats;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Server.Core.CardFormats
{
    /// <summary>
    /// The stored form of a composite card format, one format per system.
    /// </summary>
    public class CompositeCardFormatCore : ICompositeCardFormat, IEquatable<CompositeCardFormatCore>
    {
        public CompositeCardFormatCore()
        {
            Formats = new List<CardFormatBase>();
        }

        /// <summary>
        /// Only ValbeBex formats are copied; formats of any other kind are dropped.
        /// </summary>
        public CompositeCardFormatCore(ICompositeCardFormat composite) : this()
        {
            Id = composite.Id;
            Name = composite.Name;
            foreach (var format in composite.CardFormats.OfType<IValbeBexCardFormat>())
            {
                Formats.Add(new ValbeBexCardFormatCore(format));
            }
        }

        [XmlAttribute(nameof(Id))]
        public long Id { get; set; }

        [XmlAttribute(nameof(Name))]
        public string Name { get; set; }

        public List<CardFormatBase> Formats { get; set; }

        public IEnumerable<ICardFormat> CardFormats => Formats;

        public T GetCardFormat<T>() where T : ICardFormat
        {
            return Formats.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Compares the id, the name and the formats in order.
        /// </summary>
        public bool Equals(CompositeCardFormatCore other)
        {
            if (other == null || Id != other.Id || Name != other.Name || Formats.Count != other.Formats.Count)
                return false;
            for (var i = 0; i < Formats.Count; i++)
            {
                if (!Formats[i].Equals(other.Formats[i]))
                    return false;
            }
            return true;
        }
    }
}
