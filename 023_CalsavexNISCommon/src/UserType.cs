/*
 * User roles with explicit values, except None, which follows User 2 and so takes 3.
 */
namespace Calsavex.NIS.Common
{
   public enum UserType
   {
      Admin=0,
      Manager=1,
      User=2,
      None,
      Client = 4,
      Integrator = 5,
      Tenant = 6
   }
}
