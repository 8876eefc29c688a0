/*
 * Enumerations of controller model codes and door roles, stored as plain integers.
 */
namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
    public enum KantechRestKTTypes
    {
        Undefined = -1, 
        KT200= 0, 
        /// <summary>
        /// Implicit numbering continues from KT200 = 0, so KT300 is 1 and KTONE is 9.
        /// </summary>
        KT300, 
        KT100, 
        KT_NCC, 
        KT_IP, 
        KT400, 
        KTES, 
        KT401, 
        KT_Lite, 
        KTONE 

    }
    public enum KantechRestDoorTypes
    { 
           Access = 0,
           Entry = 1,
           Exit = 2
    }
   
}
