/*
 * Defines a Polon controller variant that builds its child lines with the base Polon generator,
 * called with 1016 and 8, and reports a fixed line count of 8.
 */
namespace Calsavex.NIS.Common {
    [System.Serializable()]
    public class Polon4800 : Polon {
        #region Public Constructors

        public Polon4800() : base() {
        }

        public Polon4800(string name, int comNb, int baudRate)
            : base(name, comNb, baudRate) {
        }

        #endregion Public Constructors

        #region Public Overrides

        /// <summary>
        /// Method that generates the lines when adding a new controller
        /// </summary>
        public override System.Collections.Generic.IEnumerable<AppObject> GenerateChildren() {
            // The second argument equals the 8 that GetPolonLines returns.
            return GenerateChildren(1016, 8);
        }

        public override int GetPolonLines { get { return 8; } }

        #endregion Public Overrides
    }
}
