using Calsavex.NIS.Common.AccessHolders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Server.Core.AccessHolders
{
    /// <summary>
    /// The stored form of a card holder. The per-system persons are not stored.
    /// </summary>
    public class CompositePersonCore : ICompositePerson, IEquatable<CompositePersonCore>
    {
        public CompositePersonCore()
        {
        }

        public CompositePersonCore(ICompositePerson person)
        {
            Id = person.Id;
            FirstName = person.FirstName;
            LastName = person.LastName;
            PhotoTime = person.PhotoTime;
            Description = person.Description;
        }

        [XmlAttribute(nameof(Id))]
        public long Id { get; set; }

        [XmlAttribute(nameof(FirstName))]
        public string FirstName { get; set; }

        [XmlAttribute(nameof(LastName))]
        public string LastName { get; set; }

        [XmlAttribute(nameof(PhotoTime))]
        public DateTime PhotoTime { get; set; }

        [XmlAttribute(nameof(Description))]
        public string Description { get; set; }

        public bool HasPhoto => PhotoTime != default(DateTime);

        public string PhotoName => HasPhoto ? $"{Id}.png" : string.Empty;

        public string FullName => string.Join(" ", new[] { FirstName, LastName }.Where(n => !string.IsNullOrEmpty(n)));

        public IEnumerable<IPerson> PersonCollection => Enumerable.Empty<IPerson>();

        public T GetPerson<T>() where T : IPerson
        {
            return PersonCollection.OfType<T>().FirstOrDefault();
        }

        public bool Equals(CompositePersonCore other)
        {
            return other != null && Id == other.Id && FirstName == other.FirstName && LastName == other.LastName
                && PhotoTime == other.PhotoTime && Description == other.Description;
        }
    }
}
