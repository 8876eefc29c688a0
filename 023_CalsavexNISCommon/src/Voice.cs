namespace Calsavex.NIS.Common
{
   /// <summary>
   /// None (0) is the default. Values are explicit, so order does not matter.
   /// </summary>
   public enum Voice
   {
      None = 0,
      Gong = 1,
      Other = 2,
      File = 3
   }
}
