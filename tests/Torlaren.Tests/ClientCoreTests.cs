using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.WeekSchedules;
using Client.Core;
using Server.Core.Repositories;
using Xunit;
using User = DorsaTor.Essential.User;

namespace Torlaren.Tests
{
    /// <summary>
    /// F: the access-control editors load through a CachedTorlarenClient over the station's
    /// ITorlaren and save whole lists. The station's own repositories reach the server through
    /// ClientSide, whose type initializer needs PresentationFramework (absent under Mono), and the
    /// server's login stops at its WPF-coloured Log; so the TorlarenClient here is built by its
    /// injecting constructor over the server's whole-list Container, standing where the link is.
    /// </summary>
    public class ClientCoreTests
    {
        [Fact]
        public void GroupAddedRenamedAndRemovedReachesTheNextCache()
        {
            var groups = new Container<long, AccessGroup>();
            groups.TrySet(new[] { new AccessGroup { Id = 1, Name = "Staff" } });
            var torlaren = new TorlarenClient(null, new Container<long, AppObject>(), new Container<long, AccessArea>(), groups,
                new Container<long, CompositeCard>(), new Container<long, CompositePerson>(), new Container<long, Schedule>(),
                new Container<long, CompositeWeekSchedule>(), new Container<long, CompositeHolidaySchedule>(),
                new Container<long, CompositeCardFormat>(), new Container<long, User>(), null);

            // Load and save as AccessGroupsViewModel does: the cache keeps what it read first, the
            // next load reads the saved list.
            var loaded = new CachedTorlarenClient(torlaren);
            var list = loaded.AccessGroups.GetAll().ToList();
            Assert.Equal("Staff", Assert.Single(list).Name);
            list.Add(new AccessGroup { Id = 2, Name = "Visitors" });
            Assert.True(torlaren.AccessGroups.TrySet(list));
            Assert.Null(loaded.AccessGroups.Get(2));

            // Rename (only over the group as it was read) and remove in the cache, then write the
            // cache through to the station's repository.
            var cached = new CachedTorlarenClient(torlaren);
            var visitors = cached.AccessGroups.Get(2);
            Assert.Equal("Visitors", visitors.Name);
            Assert.True(cached.AccessGroups.TryUpdate(2, new AccessGroup { Id = 2, Name = "Guests" }, visitors));
            Assert.False(cached.AccessGroups.TryUpdate(2, new AccessGroup { Id = 2, Name = "Late" }, visitors));
            Assert.True(cached.AccessGroups.TryRemove(cached.AccessGroups.Get(1)));
            Assert.True(cached.AccessGroups.TrySet(cached.AccessGroups.GetAll()));

            Assert.Equal(new[] { "Guests" }, new CachedTorlarenClient(torlaren).AccessGroups.GetAll().Select(g => g.Name));
        }
    }
}
