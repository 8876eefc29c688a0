/*
 * Carries one card-format repository change; processing it copies that change onto the context's
 * compound change and then switches the context to a NoChange state.
 */
#region Using Directives


#endregion

namespace Server.Core.Devices.ValbeBex
{
    internal class CardFormatChangeState : ChangeState
    {
        #region Construction

        public CardFormatChangeState(RepositoryGroup repositories, Repositories.RepositoryChangedEventArgs<CardFormats.CompositeCardFormatCore> change)
            : base(repositories)
        {
            Change = change;
        }

        #endregion

        #region Properties

        public Repositories.RepositoryChangedEventArgs<CardFormats.CompositeCardFormatCore> Change { get; private set; }

        #endregion

        #region Base class overrides

        public override bool Process(ChangeContext context)
        {
            context.Change.CardFormatsChange = Change;
            // Swapping the state means a later Process call on the context runs NoChange rather
            // than recording this change again.
            context.State = new NoChange();
            return false;
        }

        #endregion
    }
}
