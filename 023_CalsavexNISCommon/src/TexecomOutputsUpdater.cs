/*
 * Periodic updater for a Texecom panel. On each UpdateWork it reads the current output status
 * once, then sets the on state of outputs 1 to 8 through the kernel from the PCControlled values.
 * A null reply leaves every state unchanged.
 */
using System.Linq;

namespace Calsavex.NIS.Common
{
    public class TexecomOutputsUpdater : TexecomUpdaterTemplate
    {
        public TexecomOutputsUpdater(Texecom texecom, IntegrationsCommunication.Texecom.TexecomCommands texecomCommands, double seconds)
                                : base(texecom, texecomCommands, seconds)
        {

        }

        protected override void UpdateWork()
        {
            UpdateOutputs();
        }

        private void UpdateOutputs()
        {
            var outputs = texecomCommands.ReadCurrentOutputStatus(false, null);
            if (outputs != null)
            {
                for (int i = 1; i <= 8; i++)
                {
                    // Outputs are matched by number; PCControlled is zero-based, so output i reads
                    // index i−1.
                    var output = texecom.Outputs.FirstOrDefault(x => x.Nb == i);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(output, State.on, outputs.PCControlled[i - 1]);
                }
            }
        }
    }
}
