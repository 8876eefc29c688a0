/*
 * Output settings: a delay, an associate mode, and six get-only lists of checkable items that tie
 * the output to inputs, door magnets, exit buttons and readers, with the readers split into valid,
 * invalid and threaten-code lists. Because the lists are get-only, callers edit them in place.
 */
using System;
using System.Collections.Generic;
using Utilities.Lists;
using ZENRIREN.Entities.Enums;
using ZENRIREN.Core.Public.Entities;

namespace ZENRIREN.Entities
{
    public interface IValbeBexSettableOutput : IValbeBexSettableElement
    {
        Int32 Delay { get; set; }
        OUTPUT_ASSOCIATE_MODE AssociateMode { get; set; }

        List<CheckedListItem<AssociatedInput>> AssociatedInputs { get; }
        List<CheckedListItem<AssociatedDoorMagnet>> AssocietedDoorMagnetInputs { get;}
        List<CheckedListItem<AssociatedExitButton>> AssocietedExitButtons { get; }

        List<CheckedListItem<AssociatedReader>> AssociatedReadersValid { get; }
        List<CheckedListItem<AssociatedReader>> AssociatedReadersInvalid { get; }
        List<CheckedListItem<AssociatedReader>> AssociatedReadersThreatenCode { get; }
    }
}
