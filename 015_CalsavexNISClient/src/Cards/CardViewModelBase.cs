/*
 * Base for the card editors of each card type, each of which supplies a display Name.
 */
using Calsavex.NIS.Client.ViewModels;

namespace Calsavex.NIS.Client.Cards
{
	internal abstract class CardViewModelBase : ValidatableViewModelBase
	{
		protected CardViewModelBase() : base(null)
		{
		}

		public abstract string Name { get; }
	}
}
