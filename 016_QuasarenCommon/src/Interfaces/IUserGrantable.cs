using Quasaren.Common.Enums;
using System;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Interfejs obiektu umozliwiaj¹cy wybor uprawnien
    /// </summary>
    public interface IUserGrantable
    {
        /// <summary>
        /// Opis uprawnienia
        /// </summary>
        string GrantDescription { get; set; }

        /// <summary>
        /// Kategoria uprawnienia
        /// </summary>
        grantsType GrantCategory { get; }

        /// <summary>
        /// Zwraca czy dany obiekt u¿ytkownika ma uprawnienie wskazane
        /// w reflectionName
        /// </summary>
        /// <param name="reflectionName"></param>
        /// <returns></returns>
        bool GetGrant(string reflectionName);

        /// <summary>
        /// Zwraca nazwe assembly w którym zostala zadeklarowana klasa (Type)
        /// </summary>
        string AssemblyName { get; }

        /// <summary>
        /// Name used to look the grant up; the value passed to GetGrant is matched against it.
        /// </summary>
        string ReflectionName { get; }   
    }   

}
