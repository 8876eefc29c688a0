/*
 * A person built from several IPerson parts that is also an IPerson itself. Its names and
 * description can be set, and its photo data is read-only.
 */
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.AccessHolders
{
    public interface ICompositePerson : IIdentifiable, IPerson
    {
        string FirstName { get; set; }
        string LastName { get; set; }
        string FullName { get; }
        DateTime PhotoTime { get; }
        bool HasPhoto { get; }
        string PhotoName { get; }
        string Description { get; set; }

        /// <summary>
        /// Returns the part of type T, while PersonCollection gives all parts as a plain sequence.
        /// </summary>
        T GetPerson<T>() where T : IPerson;
        IEnumerable<IPerson> PersonCollection { get; }
    }
}
