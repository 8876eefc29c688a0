/*
 * Keeps the per-controller ValbeBex card resources in step with card and access-group changes.
 * Process first handles removed cards, then added cards, then group and card edits. Throughout, it
 * flags resources dirty, stores numbers on resources, or adds new resources to
 * Repositories.CardResources. It then gives card indexes to resources that lack a valid one,
 * records the card change on the context, and always ends in NoChange. Index assignment runs last
 * so that resources added earlier in the same pass get an index.
 */
#region Using Statements

using System.Collections.Generic;
using System.Linq;

using Calsavex.NIS.Common.Repositories;

using Server.Core.AccessGroups;
using Server.Core.Cards;
using Server.Core.Mappings;
using Server.Core.Repositories;

#endregion

namespace Server.Core.Devices.ValbeBex
{
    internal class CardChangeState : ChangeState
    {
        #region Constants

        /// <summary>
        /// Used when a card's old or new group id is not found, so the card is compared against a
        /// group with default content.
        /// </summary>
        private static readonly AccessGroupCore s_emptyGroup = new AccessGroupCore();

        #endregion

        #region Constructors

        public CardChangeState(RepositoryGroup repositories, RepositoryChangedEventArgs<CompositeCardCore> change) : base(repositories)
        {
            CardChange = change;
            // Built from a card change only; the group part is None.
            GroupChange = RepositoryChangedEventArgs<AccessGroupCore>.None;
        }

        public CardChangeState(RepositoryGroup repositories, RepositoryChangedEventArgs<AccessGroupCore> groupChange) : base(repositories)
        {
            // Built from a group change only; the card lists are empty, so only the group pairs in
            // ProcessChanged do any work.
            CardChange = RepositoryChangedEventArgs<CompositeCardCore>.None;
            GroupChange = groupChange;
        }

        #endregion

        #region ChangeState

        #region Properties

        public RepositoryChangedEventArgs<CompositeCardCore> CardChange { get; private set; }

        public RepositoryChangedEventArgs<AccessGroupCore> GroupChange { get; private set; }

        #endregion

        #region Methods

        public override bool Process(ChangeContext context)
        {
            ProcessRemoved(CardChange.Removed);
            ProcessAdded(CardChange.Added);
            ProcessChanged(GroupChange.Changed, CardChange.Changed);

            AssignCardIndexes();

            context.Change.CardsChange = CardChange;
            // The card stage is terminal: it always sets NoChange and returns false.
            context.State = new NoChange();

            return false;
        }

        #endregion

        #endregion

        #region Methods

        private void ProcessChanged(
            IEnumerable<System.Tuple<AccessGroupCore, AccessGroupCore>> groupsChanged,
            IEnumerable<System.Tuple<CompositeCardCore, CompositeCardCore>> cardsChanged
        )
        {
            // Entries in Added and Removed are keyed by controller id, and their Value's Id is the
            // group id matched against each card's GroupId.
            GroupChangeDetails details = new GroupChangeDetails(groupsChanged);

            foreach (var added in details.Added)
            {
                foreach (var card in Repositories.Cards.GetAll(c => c.GroupId == added.Value.Id))
                {
                    Repositories.CardResources.TryAdd(
                        new ValbeBexCardResource(
                            new ControllerResourceId(added.Key, card.Id),
                            -1,
                            true));
                }
            }

            foreach (var removed in details.Removed)
            {
                foreach (var card in Repositories.Cards.GetAll(c => c.GroupId == removed.Value.Id))
                {
                    // The resource is kept, flagged dirty, and given the card's number. Cards with
                    // no ValbeBex part, or with no resource on that controller, are skipped.
                    if (Repositories.CardResources.Get(new ControllerResourceId(removed.Key, card.Id)) is ValbeBexCardResource resource &&
                        card.GetCard<ValbeBexCardCore>() is ValbeBexCardCore valbeBexCard
                    )
                    {
                        resource.Number = valbeBexCard.Number;
                        resource.IsDirty = true;
                    }
                }
            }

            foreach (var oldNewPair in cardsChanged)
            {
                // Get is expected to return null for an unknown group, such as one with id 0; the
                // empty group replaces it below.
                AccessGroupCore oldGroup = Repositories.AccessGroups.Get(oldNewPair.Item1.GroupId);
                AccessGroupCore newGroup = Repositories.AccessGroups.Get(oldNewPair.Item2.GroupId);

                if (oldGroup == null)
                {
                    oldGroup = s_emptyGroup;
                }

                if (newGroup == null)
                {
                    newGroup = s_emptyGroup;
                }

                // Example: a card moving from group A to group B is diffed as the single pair (A,
                // B), giving per-controller Added, Removed and Changed sets.
                GroupChangeDetails cardDetails = new GroupChangeDetails(new[] {new System.Tuple<AccessGroupCore, AccessGroupCore>(oldGroup, newGroup)});

                foreach (var added in cardDetails.Added)
                {
                    // An existing resource counts only if the new card also has a ValbeBex part;
                    // if it doesn't, TryAdd is attempted instead.
                    if (Repositories.CardResources.Get(new ControllerResourceId(added.Key, oldNewPair.Item2.Id)) is ValbeBexCardResource newResource &&
                        oldNewPair.Item2.GetCard<ValbeBexCardCore>() is ValbeBexCardCore newNewCard
                    )
                    {
                        // The number is reset to 0 and the resource is flagged dirty for a
                        // controller the card's group now reaches.
                        newResource.Number = 0;
                        newResource.IsDirty = true;
                    }
                    else
                    {
                        Repositories.CardResources.TryAdd(
                            new ValbeBexCardResource(
                                new ControllerResourceId(added.Key, oldNewPair.Item2.Id), -1, true));
                    }
                }

                foreach (var removed in cardDetails.Removed)
                {
                    if (Repositories.CardResources.Get(new ControllerResourceId(removed.Key, oldNewPair.Item2.Id)) is ValbeBexCardResource resource &&
                        oldNewPair.Item1.GetCard<ValbeBexCardCore>() is ValbeBexCardCore oldCard
                    )
                    {
                        // The controller still holds the old number, so that is the one cleared.
                        resource.Number = oldCard.Number;
                        resource.IsDirty = true;
                    }
                }

                foreach (var changed in cardDetails.Changed)
                {
                    // For controllers present in both groups, the resource is only flagged dirty.
                    if (Repositories.CardResources.Get(new ControllerResourceId(changed.Key, oldNewPair.Item2.Id)) is ValbeBexCardResource resource)
                    {
                        resource.IsDirty = true;
                    }
                }

                ValbeBexCardCore oldNewCard = oldNewPair.Item1.GetCard<ValbeBexCardCore>();
                ValbeBexCardCore newValbeBexCard = oldNewPair.Item2.GetCard<ValbeBexCardCore>();
                // Any change to the card's own data, including gaining or losing the ValbeBex
                // part, flags every controller entry of that card, whatever happened to the group.
                if (newValbeBexCard == null ? oldNewCard != null : !newValbeBexCard.Equals(oldNewCard))
                {
                    foreach (var resource in Repositories.CardResources.GetAll(r => r is ValbeBexCardResource && ((ValbeBexCardResource)r).CardId == oldNewPair.Item1.Id))
                    {
                        ((ValbeBexCardResource)resource).IsDirty = true;
                    }
                }
            }
        }

        private IEnumerable<long> GetControllerIdsFromGroupId(long groupId)
        {
            return Repositories.AccessGroupResources.GetAll(
                r => r.Id.ResourceId == groupId && r is ValbeBexGroupResource).Select(r => r.ControllerId);
        }

        /// <summary>
        /// Resources of removed cards are not deleted here; each is flagged dirty and given the
        /// card's number.
        /// </summary>
        private void ProcessRemoved(IEnumerable<CompositeCardCore> removed)
        {
            foreach (var card in removed)
            {
                IEnumerable<CardResourceBase> resources = Repositories.CardResources.GetAll(r => r.Id.ResourceId == card.Id && r is ValbeBexCardResource);

                ValbeBexCardCore valbeBexCard = card.GetCard<ValbeBexCardCore>();

                foreach (ValbeBexCardResource resource in resources)
                {
                    resource.IsDirty = true;
                    resource.Number = valbeBexCard.Number;
                }
            }
        }

        private void ProcessAdded(IEnumerable<CompositeCardCore> added)
        {
            foreach (var card in added)
            {
                // Cards with group id 0 get no resources.
                if (card.GroupId != 0)
                {
                    // One resource is added for each controller that holds a ValbeBexGroupResource
                    // for the card's group.
                    var groupResources = Repositories.AccessGroupResources.GetAll(r => r.Id.ResourceId == card.GroupId
                        && r is ValbeBexGroupResource);

                    foreach (ValbeBexGroupResource groupResource in groupResources)
                    {
                        ValbeBexCardResource newResource = new ValbeBexCardResource(
                            new ControllerResourceId(groupResource.Id.ControllerId, card.Id), -1, true);

                        Repositories.CardResources.TryAdd(newResource);
                    }
                }
            }
        }

        /// <summary>
        /// Works per controller. Indexes of valid resources, plus -1 and Maximum, are marked used,
        /// and each resource without a valid index takes the provider's next index.
        /// </summary>
        private void AssignCardIndexes()
        {
            foreach (var group in Repositories.CardResources.GetAll(r => r is ValbeBexCardResource).GroupBy(r => r.Id.ControllerId))
            {
                IndexProviderBuilder indexProviderBuilder = new IndexProviderBuilder();
                indexProviderBuilder.AddUsed(-1);
                indexProviderBuilder.AddUsed(ValbeBexCardResource.Maximum);

                foreach (ValbeBexCardResource resource in group)
                {
                    if (resource.IsIndexValid)
                    {
                        indexProviderBuilder.AddUsed(resource.CardIndex);
                    }
                }

                IndexProvider provider = indexProviderBuilder.Build();
                foreach (ValbeBexCardResource resource in group)
                {
                    if (!resource.IsIndexValid)
                    {
                        resource.CardIndex = provider.Next();
                    }
                }
            }
        }
        #endregion
    }
}
