using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Saik;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// C5 access control in the client (part A): the CSV import and export of card holders and of
    /// cards on the ValbeBex screens, and the rule of the SAIK permission dialog. These classes
    /// are internal to the client, so they are reached by name in its assembly.
    /// </summary>
    public class ClientAccessTests
    {
        private static readonly Assembly Client = typeof(Calsavex.NIS.Client.ISetProp).Assembly;

        [Fact]
        public void PersonsGoToCsvAndBackAndAMalformedLineStopsTheImport()
        {
            var converter = Create("Calsavex.NIS.Client.AccessHolders.PersonsConverter");
            var persons = new List<CompositePerson>
            {
                new CompositePerson { Id = 7, FirstName = "Anna", LastName = "Nowak", Description = "night shift, gate 2" },
                new CompositePerson { Id = 9, FirstName = "Jan", LastName = "Kos", Description = "" },
            };
            string file = Path.GetTempFileName();
            try
            {
                Call(converter, "ToCsv", persons, file);
                var read = ((IEnumerable<CompositePerson>)Call(converter, "FromCsv", file)).ToList();

                Assert.Equal(new long[] { 7, 9 }, read.Select(p => p.Id));
                Assert.Equal("Nowak", read[0].LastName);
                Assert.Equal("night shift, gate 2", read[0].Description);

                File.AppendAllText(file, "x,only two" + Environment.NewLine);
                Assert.Throws<FormatException>(() => Call(converter, "FromCsv", file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CardsGoToCsvAndBackRowsOfOneIdMakeOneCompositeAndAMalformedLineStopsTheImport()
        {
            var converter = Create("Calsavex.NIS.Client.Cards.CardsConverter");
            var expires = new DateTime(2030, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            var cards = new List<CompositeCard>
            {
                new CompositeCard { Id = 3, GroupId = 4, HolderId = 7, Description = "visitor, blue",
                    Cards = new List<ICard> { new ValbeBexCard { Number = 1234567, Code = 12, ExpirationDate = expires } } },
            };
            string file = Path.GetTempFileName();
            try
            {
                Call(converter, "ToCsv", cards, file);
                File.AppendAllText(file, "3,4,7,7654321,13," + expires.ToString("o") + ",second card" + Environment.NewLine);
                var read = ((IEnumerable<CompositeCard>)Call(converter, "FromCsv", file)).ToList();

                var card = Assert.Single(read);
                Assert.Equal(7, card.HolderId);
                Assert.Equal("visitor, blue", card.Description);
                Assert.Equal(new long[] { 1234567, 7654321 }, card.Cards.Cast<ValbeBexCard>().Select(c => c.Number));
                Assert.Equal(expires, ((ValbeBexCard)card.Cards[0]).ExpirationDate.ToUniversalTime());

                File.AppendAllText(file, "5,4,7,not a number,13," + expires.ToString("o") + ",bad" + Environment.NewLine);
                Assert.Throws<FormatException>(() => Call(converter, "FromCsv", file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The SAIK timezone dialog offers a person only the timezones of its kind (employee or
        /// key zones) that it has not been granted yet.
        /// </summary>
        [Fact]
        public void TheSaikTimezoneDialogOffersOnlyZonesOfTheKindNotYetGranted()
        {
            var timezones = new List<SaikTimeZone>
            {
                new SaikTimeZone { TimezoneId = 1, Name = "Office", TimezoneType = 1 },
                new SaikTimeZone { TimezoneId = 2, Name = "Night", TimezoneType = 1 },
                new SaikTimeZone { TimezoneId = 3, Name = "Key return", TimezoneType = 13 },
            };
            var granted = new ObservableCollection<SaikPermission> { new SaikPermissionTimezone { TimezoneId = 2 } };
            Type dialog = Client.GetType("Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions.AddSaikEmployeeTimezoneViewModel", true);

            Assert.Equal(new[] { "Office" }, Offered(Activator.CreateInstance(dialog, null, timezones, granted, false)));
            Assert.Equal(new[] { "Key return" }, Offered(Activator.CreateInstance(dialog, null, timezones, granted, true)));
        }

        [Fact]
        public void OpeningACardKeepsItsExpiryDate()
        {
            var expires = new DateTime(2030, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            var card = new ValbeBexCard { Number = 1234567, Code = 12, ExpirationDate = expires };
            Type editor = Client.GetType("Calsavex.NIS.Client.Cards.ValbeBexCardViewModel", true);
            object viewModel = Activator.CreateInstance(editor, card);
            Assert.Equal(expires, card.ExpirationDate);
            Assert.True((bool)editor.GetProperty("CanExpire").GetValue(viewModel));
        }

        [Fact]
        public void AHolidayDayFollowsItsMonthsLength()
        {
            Type day = Client.GetType("Calsavex.NIS.Client.HolidaySchedules.ValbeBexDay", true);
            object holiday = Activator.CreateInstance(day, "Holiday 1", new Seldelor.Utilities.Date.MonthDay(1, 31));
            day.GetProperty("Month").SetValue(holiday, 2);
            Assert.Equal(29, ((Seldelor.Utilities.Date.MonthDay)day.GetProperty("Date").GetValue(holiday)).Day);
        }

        [Fact]
        public void ASaikCardIsValidOnItsEndDay()
        {
            Type editor = Client.GetType("Calsavex.NIS.Client.Permissions.Saik.SaikPersonCardViewModel", true);
            object viewModel = Activator.CreateInstance(editor, null, 1L, "server");
            Call(viewModel, "Load");
            editor.GetProperty("StartDate").SetValue(viewModel, DateTime.Now.AddDays(-1));
            editor.GetProperty("UseEndDate").SetValue(viewModel, true);
            editor.GetProperty("EndDate").SetValue(viewModel, DateTime.Now.Date);
            Assert.Equal("VALID", ((Tuple<string, string>)editor.GetProperty("CardState").GetValue(viewModel)).Item1);
        }

        private static IEnumerable<string> Offered(object dialog)
        {
            var items = (IEnumerable)dialog.GetType().GetProperty("Items").GetValue(dialog);
            return items.Cast<object>().Select(i => (string)i.GetType().GetProperty("Name").GetValue(i)).ToList();
        }

        private static object Create(string typeName)
        {
            return Activator.CreateInstance(Client.GetType(typeName, true), true);
        }

        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
