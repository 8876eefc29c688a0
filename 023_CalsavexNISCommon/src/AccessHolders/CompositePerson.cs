/*
 * Person record made of several IPerson parts, plus shared name, photo time and description
 * fields. The copy constructor copies these fields and adds the source's own part objects to a new
 * list, without cloning them. GetPerson returns the first part of a requested type. ToCsv and
 * FromCsv write and read the id, first name, last name and description as one comma-separated
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calsavex.NIS.Common.Convertibles;

namespace Calsavex.NIS.Common.AccessHolders
{
    [Serializable]
    public class CompositePerson : ICompositePerson
    {
        public CompositePerson()
        {
            Persons = new List<IPerson>();
        }

        public CompositePerson(ICompositePerson composite)
        {
            Id = composite.Id;
            FirstName = composite.FirstName;
            LastName = composite.LastName;
            PhotoTime = composite.PhotoTime;
            Description = composite.Description;
            Persons = new List<IPerson>();
            foreach (var person in composite.PersonCollection)
            {
                Persons.Add(person);
            }
        }

        public long Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime PhotoTime { get; set; }

        public string Description { get; set; }

        public List<IPerson> Persons { get; private set; }

        /// <summary>
        /// True for any PhotoTime other than default(DateTime). For example, Id 42 with a set photo
        /// time gives PhotoName "42.png", and with no photo time gives an empty string.
        /// </summary>
        public bool HasPhoto => PhotoTime != default(DateTime);

        public string PhotoName => HasPhoto ? $"{Id}.png" : string.Empty;

        public string FullName
        {
            get
            {
                // The space is added only when both parts are present. For example, "Ann" with a
                // null last name gives "Ann", and an empty first name with "Lee" gives "Lee".
                if (string.IsNullOrEmpty(FirstName))
                {
                    return string.IsNullOrEmpty(LastName) ? string.Empty : LastName;
                }
                return string.IsNullOrEmpty(LastName) ? FirstName : $"{FirstName} {LastName}";
            }
        }

        public IEnumerable<IPerson> PersonCollection => Persons;

        public T GetPerson<T>() where T : IPerson
        {
            // The order of Persons decides which match is returned. When no part matches, the
            // result is default(T).
            return (from p in Persons where p is T select (T)p).FirstOrDefault();
        }

        /// <summary>
        /// PhotoTime and the parts are not written. A null name or description is written as an
        /// empty field.
        /// </summary>
        public string ToCsv()
        {
            var builder = new StringBuilder();
            builder.Append(Id);
            builder.Append(',');
            builder.Append(FirstName);
            builder.Append(',');
            builder.Append(LastName);
            builder.Append(',');
            builder.Append(Description);
            return builder.ToString();
        }

        public void FromCsv(string line)
        {
            // The split gives at most four tokens, so any commas after the third stay in
            // Description: "7,Ann,Lee,desk, day" reads back with Description "desk, day". A line
            // with fewer than three commas throws on indexing, and a non-numeric id throws in
            // long.Parse.
            var tokens = line.Split(new[] { ',' }, 4);
            Id = long.Parse(tokens[0]);
            FirstName = tokens[1];
            LastName = tokens[2];
            Description = tokens[3];
        }
    }
}
