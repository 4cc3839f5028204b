/*
 * Covers vaccination reminders read by month, by date, by send status and by phone, and marked as
 * sent. Also covers received and sent messages matched to customers by phone, and the queue of
 * unsent mass messages. The Customer helper inserts an owner with a name and phone and returns the
 * id that the assertions check joins against.
 */
using System;
using System.Linq;
using System.Windows;
using Repository;
using Xunit;

namespace Repository.Tests
{
    [Collection("db")]
    public class VaccinationSmsTests
    {
        private static int Customer(string name, string phone)
        {
            return new customer_factory().Insert(new tblCustomer { fldName = name, fldPhone = phone });
        }

        [Fact]
        public void Job26_VaccinationReminders()
        {
            Vaccination_Factory vaccinations = new Vaccination_Factory();
            DateTime past = new DateTime(2025, 2, 10);
            DateTime future = DateTime.Today.AddYears(3);
            int anna = Customer("Kx26 Anna", "26260001");
            int bo = Customer("Kx26 Bo", "26260002");
            int due = vaccinations.Insert(new tblVaccination { tblCustomerfldId = anna, fldDate = past });
            int sent = vaccinations.Insert(new tblVaccination { tblCustomerfldId = bo, fldDate = past.AddDays(-5), fldSent = true });
            int second = vaccinations.Insert(new tblVaccination { tblCustomerfldId = anna, fldDate = past });
            int later = vaccinations.Insert(new tblVaccination { tblCustomerfldId = anna, fldDate = future });

            var month = vaccinations.GetVaccinationsByMonth(past);
            // The month lookup returns every February 2025 reminder ordered by date, with same-day
            // rows in id order. It fills fldPhone from the owning customer.
            Assert.Equal(new[] { sent, due, second }, month.Select(v => v.fldId));
            // fldSent comes back as the text Sendt or Ikke Sendt, and fldSentBool is a Visibility
            // that is Hidden once the reminder is sent.
            Assert.Equal(("Sendt", Visibility.Hidden, "26260002", bo), (month[0].fldSent, month[0].fldSentBool, month[0].fldPhone, month[0].tblCustomerfldId));
            Assert.Equal(("Ikke Sendt", Visibility.Visible), (month[1].fldSent, month[1].fldSentBool));
            // An unsent reminder dated in the future is also Hidden. Visible came from an unsent
            // reminder whose date has passed.
            var notDue = vaccinations.GetVaccinationsByMonth(future).Single(v => v.fldId == later);
            Assert.Equal(("Ikke Sendt", Visibility.Hidden), (notDue.fldSent, notDue.fldSentBool));

            Assert.Equal(new[] { due, second }, vaccinations.GetVaccinationsByDate(past).Select(v => v.fldId));
            // Anna's two unsent reminders on this date yield a single row carrying her phone.
            Assert.Equal(new[] { "26260001" }, vaccinations.GetVaccinationsByDateAndStatus(past, false).Select(v => v.fldPhone));
            // This is empty because the sent reminder is dated 5 February, not the requested date.
            Assert.Empty(vaccinations.GetVaccinationsByDateAndStatus(past, true));
            Assert.Equal(new[] { due, second }, vaccinations.GetVaccinationsByDateStatusAndPhone(past, false, "26260001").Select(v => v.fldId));

            // UpdateSent marks only the given reminder, so the phone lookup keeps just the second.
            vaccinations.UpdateSent(due);
            Assert.Equal(new[] { second }, vaccinations.GetVaccinationsByDateStatusAndPhone(past, false, "26260001").Select(v => v.fldId));
            Assert.Equal("Sendt", vaccinations.GetVaccinationsByDate(past)[0].fldSent);
        }

        [Fact]
        public void Job27_ReceivedAndSentSms()
        {
            smsBeskedFactory received = new smsBeskedFactory();
            Repo<tblSMSBeskedSent> sent = new Repo<tblSMSBeskedSent>();
            int customer = Customer("Kx27 Ejer", "+45 27270001");
            Customer("Kx27 Samme nummer", "+45 27270001");
            DateTime day = new DateTime(2027, 2, 7);
            // Messages store the number without the +45 that the customer phones carry, yet they
            // still match. Two customers share that phone, and the first inserted, Kx27 Ejer, is
            // the match.
            int first = received.Insert(new tblSMSBesked { fldtlf = "27270001", fldBesked = "Hej", fldDate = day, fldProcessed = true });
            int second = received.Insert(new tblSMSBesked { fldtlf = "27270001", fldBesked = "Tak", fldDate = day });
            received.Insert(new tblSMSBesked { fldtlf = "99999999", fldBesked = "Ukendt", fldDate = day });
            int third = received.Insert(new tblSMSBesked { fldtlf = "27270001", fldBesked = "Ses", fldDate = day });
            sent.Insert(new tblSMSBeskedSent { fldtlf = "27270001", fldBesked = "Husk tid", fldDate = day });
            int reply = sent.Insert(new tblSMSBeskedSent { fldtlf = "27270001", fldBesked = "Velkommen", fldDate = day });

            var newest = received.GetNewestReceivedMessages(2);
            // All messages share one date, so newest means highest id, and the argument caps the
            // list at 2.
            Assert.Equal(new[] { third, second }, newest.Select(m => m.fldId));
            Assert.Equal(("Ses", "27270001", customer, "Kx27 Ejer", day.ToShortDateString(), false), (newest[0].fldBesked, newest[0].fldtlf, newest[0].fldCustomerid, newest[0].fldCustomerName, newest[0].fldDate, newest[0].fldProcessed));
            // Even with a limit of ten, the 99999999 message, whose number matches no customer, is
            // absent.
            Assert.Equal(new[] { third, second, first }, received.GetNewestReceivedMessages(10).Select(m => m.fldId));
            Assert.Equal(new[] { third, second }, received.GetAllUnProcessedMessages().Select(m => m.fldId));
            var sentList = received.GetNewestSentMessages(1);
            Assert.Equal((reply, "Velkommen", customer, "Kx27 Ejer"), (sentList.Single().fldId, sentList[0].fldBesked, sentList[0].fldCustomerid, sentList[0].fldCustomerName));
        }

        [Fact]
        public void Job28_MassSmsQueue()
        {
            massSmsFactory mass = new massSmsFactory();
            DateTime at = new DateTime(2027, 3, 1, 12, 30, 0);
            int waiting = mass.Insert(new tblMassSms { fldPhone = "28280001", fldMessage = "Lukket fredag", fldCustomerId = 7, fldDateTime = at });
            mass.Insert(new tblMassSms { fldPhone = "28280002", fldMessage = "Lukket fredag", fldCustomerId = 8, fldDateTime = at, fldSent = true });

            // Single holds only if the row flagged sent is skipped and no other unsent mass
            // message exists.
            tblMassSms sms = mass.GetAllUnsentMessages().Single();
            Assert.Equal((waiting, "28280001", "Lukket fredag", 7, false, at), (sms.fldId, sms.fldPhone, sms.fldMessage, sms.fldCustomerId, sms.fldSent, sms.fldDateTime));
        }
    }
}
