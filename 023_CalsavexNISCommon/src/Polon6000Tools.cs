/*
 * Turns a Polon 6000 device's declared fault descriptions into trouble data. It yields either one
 * damage entry per description, flagged by testing that description's bit in a status register, or
 * a trouble cache holding just the description texts.
 */
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Essential.Integrations.Polon6000;
using Calsavex.NIS.Common.DeviceTrouble;
using Utilities.ExtensionMethods;
using Torlaren.Integrations.Polon;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    public class Polon6000Tools
    {
        public static List<Polon6000DamageInfo> GetDamageDescription(IPolon6000DamageDescription device, int register)
        {
            var troubles = new List<Polon6000DamageInfo>();
            // Entries follow the order of PossibleFaultDescriptions, and each entry's active flag
            // comes only from its own bit in register.
            foreach (DamageDescription desc in device.PossibleFaultDescriptions)
            {
                troubles.Add(new Polon6000DamageInfo(
                    device.Id,
                    desc.Bit,
                    register.IsBitSet(desc.Bit),
                    desc.Description));
            }
            return troubles;
        }

        public static BaseTroubleCache GenerateTroubleCache(IPolon6000DamageDescription device)
        {
            // Texts keep declaration order, so positions in the cache line up with
            // PossibleFaultDescriptions.
            string[] possibleFaultDescription = generatePossibleFaultDescription(device);
            return new DeclaredTroubleCache(device.Id, possibleFaultDescription);
        }

        private static string[] generatePossibleFaultDescription(IPolon6000DamageDescription device)
        {
            return device.PossibleFaultDescriptions.Select(xx => xx.Description).ToArray();
        }
    }
}
