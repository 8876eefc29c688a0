/*
 * Adds a run of numbered cards for one holder by sending the server's current card list plus the
 * new cards through a TorlarenClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Cards;

namespace Calsavex.NIS.Client.NConsole.Commands
{
    public class NConsoleAddCardsCommand : NConsoleParamCommand
    {
        public override void DoCommand()
        {
        }
        public override void DoCommand(long id)
        {
            var nConsole = NConsole.GetNConsole(id);
            // The input must split into exactly four words: for example, "add-cards 10 12 5" gives
            // cards 10, 11 and 12 for holder 5. Any other count does nothing. Non-numeric text or
            // values outside Int16 make Convert throw.
            if(Params?.Length == 4)
            {
                List<CompositeCard> cards = new List<CompositeCard>();
                var start = Convert.ToInt16(Params[1]);
                var end = Convert.ToInt16(Params[2]);
                var torlaren = new global::Client.Core.TorlarenClient();
                // If start is greater than end, no card is built, but the set call still runs.
                for (int i = start; i <= end; i++)
                {
                    cards.Add(new CompositeCard()
                    {
                        Number = i,
                        Id = Kernel.GetNewId(),
                        GroupId = 307,
                        HolderId = Convert.ToInt64(Params[3])
                    });
                }
                // The link carries whole card lists: the new cards are sent with the ones the server has.
                torlaren.Cards.TrySet(torlaren.Cards.GetAll().Concat(cards));
            }
        }
    }
}
