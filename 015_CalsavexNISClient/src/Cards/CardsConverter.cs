/*
 * Writes composite cards to a text file, one CSV line per card, replacing any existing file, and
 * reads them back.
 */
using Calsavex.NIS.Common.Cards;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calsavex.NIS.Client.Cards
{
	internal class CardsConverter
	{
		public void ToCsv(IEnumerable<CompositeCard> cards, string fileName)
		{
			using (StreamWriter file = new StreamWriter(fileName, false))
			{
				foreach (CompositeCard card in cards)
				{
					file.WriteLine(card.ToCsv());
				}
			}
		}

		public IEnumerable<CompositeCard> FromCsv(string fileName)
		{
			Dictionary<long, CompositeCard> compositeCards = new Dictionary<long, CompositeCard>();

			using (StreamReader file = new StreamReader(fileName))
			{
				string card;

				while ((card = file.ReadLine()) != null)
				{
					CompositeCard compositeCard = new CompositeCard();
					compositeCard.FromCsv(card);

					// Lines that share an Id are merged: the first card parsed from each repeated
					// line is added to the Cards of the first composite read with that Id.
					if (!compositeCards.TryGetValue(compositeCard.Id, out CompositeCard existingCard))
					{
						compositeCards.Add(compositeCard.Id, compositeCard);
					}
					else
					{
						existingCard.Cards.Add(compositeCard.Cards.First());
					}
				}
			}

			return compositeCards.Values;
		}
	}
}
