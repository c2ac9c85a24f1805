/*
 * Builds a refund ticket holding one object of every concrete PosTicketObject type that has a
 * parameterless constructor, each filled by reflection. It stores the ticket through
 * TransactionStorageItem and reads it back. The types must come back in the same order, and each
 * pair of objects must give the same Json.NET serialization. The stored item's Guid, refund flag
 * and identifier are checked as well.
 */
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Lantetec.Ticketstorage;
using Newtonsoft.Json;
using Xunit;

namespace Lantetec.Ticketstorage.Tests
{
    public class SerializationTests
    {
        [Fact]
        public void StoredPosTicketReadsBackEveryObjectTypeWithItsValues()
        {
            // Only concrete types with a parameterless constructor can be created here. Sorting by
            // full name fixes their order for the comparison.
            var types = typeof(PosTicketObject).Assembly.GetTypes()
                .Where(t => typeof(PosTicketObject).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName).ToList();
            var ticket = new PosTicket(TicketTypeEnum.Refund, 12, 1, 2, "Anna", 3, 4, 5, 6, 7) { IsFinished = true };
            ticket.Objects.AddRange(types.Select(t => (PosTicketObject)Fill(Activator.CreateInstance(t))));
            // The EFT payment gets a print line, so a nested list of print lines is also carried
            // through storage.
            ticket.Objects.OfType<PosTicketEftPayment>().Single().TicketPrintLines = [PrintLineText.CreateLeft("APPROVED")];

            var stored = new TransactionStorageItem(ticket.Serialize(), false, false);
            var back = stored.PosTicket;

            // The count guards against reflection finding too few types; on failure, the message
            // lists the names it did find.
            Assert.True(types.Count > 30, string.Join(",", types.Select(t => t.Name)));
            Assert.Equal(types, back.Objects.Select(o => o.GetType()));
            for (var i = 0; i < types.Count; i++)
            {
                Assert.Equal(ticket.Objects[i].ObjectType, back.Objects[i].ObjectType);
                // Comparing the Json.NET output checks every serialized property of each object,
                // not only its type.
                Assert.Equal(JsonConvert.SerializeObject(ticket.Objects[i]), JsonConvert.SerializeObject(back.Objects[i]));
            }
            Assert.Equal(ticket.Guid, stored.Guid);
            Assert.True(stored.IsRefundTicket);
            Assert.Equal("UID", stored.TransactionIdentifier);
        }

        private static object Fill(object o)
        {
            // Only settable properties without index parameters are filled.
            foreach (var p in o.GetType().GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                // Strings get their property's name and bools get true. Enums get their second
                // declared value, so the value is not simply the first one. Numbers get the name's
                // length, so Amount becomes 6.
                object v = t == typeof(string) ? p.Name
                    : t == typeof(bool) ? true
                    : t == typeof(Guid) ? Guid.NewGuid()
                    : t == typeof(DateTime) ? new DateTime(2024, 5, 6, 7, 8, 9)
                    : t.IsEnum ? Enum.GetValues(t).GetValue(1)
                    : t.IsPrimitive || t == typeof(decimal) ? Convert.ChangeType(p.Name.Length, t) : null;
                // Any other type yields null, and such properties keep what the constructor gave
                // them.
                if (v != null)
                    p.SetValue(o, v);
            }
            return o;
        }
    }
}
