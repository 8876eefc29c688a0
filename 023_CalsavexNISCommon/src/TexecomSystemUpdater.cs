/*
 * Periodic updater for the Texecom panel itself. On Initialize and on every UpdateWork it reads
 * the system output status and sets the panel's damage state from TexecomStatesHelper.IsDamaged. A
 * null reply leaves the damage state as it was.
 */
namespace Calsavex.NIS.Common
{
    public class TexecomSystemUpdater : TexecomUpdaterTemplate
    {
        public TexecomSystemUpdater(Texecom texecom, IntegrationsCommunication.Texecom.TexecomCommands texecomCommands, double seconds)
                                : base(texecom, texecomCommands, seconds)
        {

        }

        protected override void Initialize()
        {
            UpdateSystem();
        }

        protected override void UpdateWork()
        {
            UpdateSystem();
        }

        private void UpdateSystem()
        {
            var systemStatus = texecomCommands.ReadSystemOutputStatus(0, 8, false, null);
            if (systemStatus != null)
            {
                bool isDamaged = TexecomStatesHelper.IsDamaged(systemStatus);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(texecom, State.damage, isDamaged);
            }
        }
    }
}
