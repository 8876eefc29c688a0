using Bellarel.Comunication.TCPFrame;
using Bellarel.Interfaces;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using System.Collections.Generic;
using System.Linq;


namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// Base for frames that carry a numbered list of items. Elements is never left null by the
    /// constructors.
    /// </summary>
    public abstract class TCPFrameWithElements<T> : TCPFrameBase where T : IElementsListItem
    {
        #region Constructors

        /// <summary>
        /// Base constructor for TCPFrameWithElements
        /// </summary>
        /// <param name="l">Logger reference</param>
        /// <param name="msg">Message type value</param>
        public TCPFrameWithElements(IBellarelLogger l, MessageType msg = MessageType.NM_MT_NULL) : base(l, msg)
        {
            // This runs after the base constructor. Elements may already have been filled by then,
            // so it is only created when still missing.
            if (this.Elements == null)
                Elements = new List<T>();
        }

        /// <summary>
        /// Constructor for TCPFrameWithElements
        /// </summary>
        /// <param name="frame">Raw frame</param>
        /// <param name="l">Logger reference</param>
        /// <param name="msg">Message type value</param>
        public TCPFrameWithElements(byte[] frame, IBellarelLogger l, MessageType msg = MessageType.NM_MT_NULL) :
            base(frame, l, msg)
        {
            if (this.Elements == null)
                Elements = new List<T>();
        }
        #endregion Constructors
        #region Properties
        /// <summary>
        /// Elements of the frame (list of items)
        /// </summary>

        public List<T> Elements { get; set; }
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Method that adds an item to the collection
        /// </summary>
        /// <param name="item">Item to add</param>

        internal virtual void AddElem(T item)
        {
            // Elements has a public setter and can be set to null, so the list is recreated here
            // before adding.
            if (this.Elements == null)
                Elements = new List<T>();

            this.Elements.Add(item);
        }

        /// <summary>
        /// Method that returns an item from the collection by its ID
        /// </summary>
        /// <param name="num">Number of item in collection</param>
        /// <returns>Item from collection</returns>
        public virtual T GetElemByNum(int num)
        {
            if (this.Elements == null)
            {
                return default(T);
            }
            // Returns the first match, or the default value when none matches. Items with a null
            // Number never match.
            return this.Elements.Where(x => x.Number == num).FirstOrDefault();
        }

        public virtual List<T> GetElemsByNum(int num)
        {
            if (this.Elements == null)
            {
                return new List<T>();
            }
            // Use this variant when numbers can repeat in the list.
            return this.Elements.Where(x => x.Number == num).ToList();
        }
        #endregion
    }
}
