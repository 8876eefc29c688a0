/*
 * Base for the states a ChangeContext runs; each keeps the repository group given at construction
 * and implements Process, which may update the context and its State.
 */
#region Using Directives


#endregion

namespace Server.Core.Devices.ValbeBex
{
    abstract class ChangeState
    {
        #region Construction

        protected ChangeState(RepositoryGroup repositories)
        {
            Repositories = repositories;
        }

        #endregion

        #region Properties

        public RepositoryGroup Repositories { get; private set; }

        #endregion

        #region Operations

        public abstract bool Process(ChangeContext context);

        #endregion
    }
}
