
/*
 * A DeviceLog that also carries a module type and a numeric user id.
 */
namespace Calsavex.NIS.Common
{
    public class RecorderLog : DeviceLog
    {
        #region Properties

        public ModuleType Module { get; set; }
        public int IdUser { get; set; }

        #endregion Properties

        #region Constructors

        #endregion Constructors

    }
}
