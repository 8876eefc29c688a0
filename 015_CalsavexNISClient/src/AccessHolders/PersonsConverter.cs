/*
 * Writes persons to a text file, one line each from CompositePerson.ToCsv. It reads them back by
 * creating a new CompositePerson for each line and letting FromCsv fill it.
 */
using System.Collections.Generic;
using System.IO;
using Calsavex.NIS.Common.AccessHolders;

namespace Calsavex.NIS.Client.AccessHolders
{
    class PersonsConverter
    {
        public void ToCsv(IEnumerable<CompositePerson> persons, string fileName)
        {
            // Passing false overwrites any existing file instead of appending to it.
            using (var file = new StreamWriter(fileName, false))
            {
                foreach (var user in persons)
                {
                    file.WriteLine(user.ToCsv());
                }
            }
        }

        public IEnumerable<CompositePerson> FromCsv(string fileName)
        {
            var persons = new List<CompositePerson>();
            using (var file = new StreamReader(fileName))
            {
                string line;
                // Every line becomes a person, blank ones included. An empty file gives an empty
                // list, and the whole file is read before returning.
                while ((line = file.ReadLine()) != null)
                {
                    var person = new CompositePerson();
                    person.FromCsv(line);
                    persons.Add(person);
                }
            }
            return persons;
        }
    }
}
