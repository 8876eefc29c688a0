/*
 * Access by a person presenting a card at a device. Each constructor fetches the person from
 * AccessHolders and the composite card from Cards, and keeps the raw card number and PIN. It then
 * picks the one card inside the composite card whose number matches. A failed lookup is tolerated:
 * it leaves Card null, gives the "Unknown user" description, or is logged as id 0.
 */
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Essential.Logs.AccessLogs;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.Events.AccessEvents
{
    [Serializable]
    public class PersonContext : AccessContext
    {
        public PersonContext(ITorlaren torlaren, long deviceId, bool isDenied, long personId, long cardId, long cardNumber, long cardPin)
            : base(torlaren, deviceId, isDenied)
        {
            CompositePerson = torlaren.AccessHolders.Get(personId);
            CompositeCard = torlaren.Cards.Get(cardId);
            CardNumber = cardNumber;
            CardPin = cardPin;
            // Card stays null when there is no composite card or when none of its cards has this
            // number. For example, number 1234 checked against cards 1000 and 1234 picks the
            // second, and FirstOrDefault keeps the first of any duplicates.
            if (CompositeCard != null)
            {
                Card = CompositeCard.CardCollection.Where(c => c.Number == CardNumber).FirstOrDefault();
            }
        }

        public PersonContext(ITorlaren torlaren, List<AppObject> path, bool isDenied, long personId, long cardId, long cardNumber, long cardPin)
            : base(torlaren, path, isDenied)
        {
            CompositePerson = torlaren.AccessHolders.Get(personId);
            CompositeCard = torlaren.Cards.Get(cardId);
            CardNumber = cardNumber;
            CardPin = cardPin;
            if (CompositeCard != null)
            {
                Card = CompositeCard.CardCollection.Where(c => c.Number == CardNumber).FirstOrDefault();
            }
        }

        public PersonContext(ITorlaren torlaren, PersonAccessLog log)
            : base(torlaren, log)
        {
            CompositePerson = torlaren.AccessHolders.Get(log.PersonId);
            CompositeCard = torlaren.Cards.Get(log.CardId);
            CardNumber = log.CardNumber;
            CardPin = log.CardPin;
            if (CompositeCard != null)
            {
                Card = CompositeCard.CardCollection.Where(c => c.Number == CardNumber).FirstOrDefault();
            }
        }

        public override string LongDescription
        {
            get
            {
                // A known person adds no extra text; only an unresolved person gets a description.
                if (CompositePerson != null)
                {
                    return string.Empty;
                }

                return dictionary.Instance["Unknown user"];
            }
        }

        public override AccessLog ToLog()
        {
            return new PersonAccessLog(Path.Last().Id, IsDenied, CompositePerson != null ? CompositePerson.Id : 0, CompositeCard != null ? CompositeCard.Id : 0, CardNumber, CardPin);
        }
    }
}
