/*
 * Builds QueueEntryViewModel from bare QueueEntry objects, with no session or server, and checks
 * the summary, phone and WhatsApp texts. The assembly attribute runs every test in this assembly
 * one at a time. Other tests change CurrentCulture, the TZ variable and the shared
 * SellerAppContext, and those changes must not overlap.
 */
using System;
using SellerApp.Code.Model;
using SellerApp.Code.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SellerApp.Tests
{
    public class QueueEntryViewModelTests
    {
        static string summary(int type, DateTime? date = null, string timeFrame = null, int people = 1) =>
            new QueueEntryViewModel(new QueueEntry { EntryType = type, AppointedDate = date, TimeFrame = timeFrame, People = people }).EntrySummary;

        [Fact]
        public void EntrySummaryFollowsTheEntryType()
        {
            // A type-1 summary adds the time frame and, in brackets, the number of people.
            Assert.Equal("CITA PREVIA 10-11 (3)", summary(1, timeFrame: "10-11", people: 3));
            Assert.Equal("CLICK&COLLECT", summary(2));
            Assert.Equal("DEVOLUCIÓN", summary(3));
            // A type-0 entry with a time shows the hour without a leading zero. With no time it is
            // "Sin confirmar hora".
            Assert.Equal("Hoy a las 9:30 h", summary(0, new DateTime(2026, 12, 13, 9, 30, 0)));
            Assert.Equal("Sin confirmar hora", summary(0));
        }

        [Fact]
        public void PhonesGetTheSpanishPrefixAndWhatsappIsForMobilesAndForeignNumbers()
        {
            QueueEntryViewModel entry(string phone) => new QueueEntryViewModel(new QueueEntry { Phone = phone });

            // Spaces at the ends are trimmed, +34 is added, and the digits are grouped in threes.
            Assert.Equal("+34 612 345 678", entry(" 612 345 678 ").ComposedPhone);
            // A number that already has a prefix is kept as written.
            Assert.Equal("+44 7700 900123", entry("+44 7700 900123").ComposedPhone);
            Assert.True(entry("612 345 678").IsWhatsappEnabled);
            Assert.True(entry("712 345 678").IsWhatsappEnabled);
            Assert.True(entry("+44 7700 900123").IsWhatsappEnabled);
            // A Spanish number starting with 6 or 7 allows WhatsApp, and so does any foreign
            // number. One starting with 9 does not.
            Assert.False(entry("915 555 010").IsWhatsappEnabled);
        }
    }
}
