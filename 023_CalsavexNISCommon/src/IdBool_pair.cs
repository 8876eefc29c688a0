using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Используется для ассоциирования обеъетов, состоящая из двух полей: "id обеъекта" и bool (типа true - основной обеъект, false - дополнительный)
    /// </summary>
    [Serializable]
    public class IdBool_pair
    {
        public long Id { get; set; }
        /// <summary>
        /// True marks the main object, false an additional one.
        /// </summary>
        public bool IsMain { get; set; }
        public IdBool_pair()
        {
                
        }
        public IdBool_pair(long id,bool s)
        {
            Id = id;
            IsMain=s;
        }
    }
}
