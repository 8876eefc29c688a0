namespace Calsavex.NIS.Common
{
    using System;

    /// <summary>
    /// Intercom Station Node
    /// </summary>
    [Serializable]
    public class StentofonNode : SimpleElemWithNb
    {
        #region .ctor

        public StentofonNode() { }

        public StentofonNode(long parentId, int nodeNb, string name) : base(name, nodeNb, parentId) { }

        #endregion

        #region Properties

        public override bool NameIsEditable { get { return false; } }

        #endregion

        #region Methods

        /// <summary>
        /// This method will be called mostly when the configuration was updated and we need update our node name
        /// </summary>
        /// <param name="objectToCompare">Received elem with new data</param>
        /// <returns></returns>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Nodes match by number only. A node whose name changed is still seen as the same
            // element, so its name can be refreshed.
            return objectToCompare is StentofonNode
                && (objectToCompare as StentofonNode).Nb == Nb;
        }

        #endregion
    }
}
