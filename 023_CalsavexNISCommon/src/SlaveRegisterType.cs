/*
 * Register kinds: state 0, damage 1, blocking 2, testing 3.
 */
namespace Calsavex.NIS.Common {
   public enum SlaveRegisterType {
      State = 0,
      Damage = 1,
      Blocking = 2,
      Testing = 3
   }
}
