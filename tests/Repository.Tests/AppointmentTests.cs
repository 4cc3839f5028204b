/*
 * Tests the appointment factory's calendar, day, name-or-phone and booked-animal queries. Rows are
 * built through the factories, using AnimalTests' owner and animal helpers, each test under its
 * own prefix and its own dates. The tests then check which ids come back and in what order.
 */
using System;
using System.Globalization;
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    [Collection("db")]
    public class AppointmentTests
    {
        /// <summary>
        /// Each appointment starts on the hour given. Row number 0, not done and text "Tid" are the
        /// defaults that the day queries tell apart.
        /// </summary>
        private static int Appointment(int customer, DateTime date, int hour, int row = 0, bool done = false, string text = "Tid")
        {
            return new appointment_Factory().Insert(new tblAppointments { tblCustomerfldId = customer, fldDate = date, fldTime = new TimeSpan(hour, 0, 0), fldRowNumber = row, fldDone = done, fldText = text });
        }

        [Fact]
        public void Job12_Calendar_WeekMonthYears()
        {
            appointment_Factory appointments = new appointment_Factory();
            int owner = AnimalTests.Owner("Kx12");
            int march2 = Appointment(owner, new DateTime(2031, 3, 3), 9);
            Appointment(owner, new DateTime(2031, 3, 3), 10);
            Appointment(owner, new DateTime(2031, 3, 9), 9);
            Appointment(owner, new DateTime(2031, 3, 10), 9);
            Appointment(owner, new DateTime(2031, 3, 2), 9);
            Appointment(owner, new DateTime(2031, 7, 1), 9);
            Appointment(owner, new DateTime(2032, 3, 3), 9);

            // Week numbers depend on the current culture. In da-DK, week 10 of 2031 runs Monday 3
            // March to Sunday 9 March, so 2 March and 10 March fall outside it.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("da-DK");
            try
            {
                // The two appointments on 3 March give a single date: the week query returns
                // distinct days.
                Assert.Equal(new[] { new DateTime(2031, 3, 3), new DateTime(2031, 3, 9) }, appointments.GetAppointmentByWeek(10, 2031));
            }
            finally
            {
                // The culture is restored even on failure, so later tests don't run under da-DK.
                CultureInfo.CurrentCulture = culture;
            }
            var month = appointments.GetAppointmentByMonth(3, 2031);
            // March 2031 has the five appointments dated the 2nd, 3rd (twice), 9th and 10th.
            // Sorted by date and then time, the 2 March one comes first and march2 (3 March, 9:00)
            // second.
            Assert.Equal(5, month.Count);
            Assert.Equal((march2, new TimeSpan(9, 0, 0), "Tid"), (month[1].fldId, month[1].fldTime, month[1].fldText));
            Assert.Contains("2031", appointments.GetYears());
            // Months come back as strings, only for the given year; the 2032 appointment adds
            // nothing.
            Assert.Equal(new[] { "3", "7" }, appointments.GetMonths(2031));
        }

        [Fact]
        public void Job13_ADaysAppointmentsAndReminders()
        {
            appointment_Factory appointments = new appointment_Factory();
            DateTime day = new DateTime(2030, 1, 15);
            int owner = AnimalTests.Owner("Kx13");
            int late = Appointment(owner, day, 14);
            int early = Appointment(owner, day, 8);
            int rowTwo = Appointment(owner, day, 7, row: 2);
            int rowOne = Appointment(owner, day, 11, row: 1);
            int done = Appointment(owner, day, 9, done: true);
            // An appointment of a deleted owner, and the next day's appointment, must not show up
            // on this day.
            Appointment(AnimalTests.Owner("Kx13 slettet", deleted: true), day, 10);
            Appointment(owner, day.AddDays(1), 10);

            // Sorted by row number and then time: row 0 at 8, 9 and 14, then row 1 at 11, then row
            // 2 at 7.
            Assert.Equal(new[] { early, done, late, rowOne, rowTwo }, appointments.GetAppointmentByDate(day).Select(a => a.fldId));
            // With 0 the done appointment is left out. With 1 only the row 0 appointments are
            // returned, and with 2 only those with a row number.
            var all = appointments.GetAppointmentByDate(day, 0);
            Assert.Equal(new[] { early, late, rowOne, rowTwo }, all.Select(a => a.fldId));
            Assert.Equal(("Kx13", "Vej", "1", owner), (all[0].fldName, all[0].fldAddress, all[0].fldPhone, all[0].tblCustomerfldId));
            Assert.Equal(new[] { early, late }, appointments.GetAppointmentByDate(day, 1).Select(a => a.fldId));
            Assert.Equal(new[] { rowOne, rowTwo }, appointments.GetAppointmentByDate(day, 2).Select(a => a.fldId));

            // Without a row number the done one stays in. After UpdateSent, the sent appointment
            // drops out of this list.
            Assert.Equal(new[] { early, done, late }, appointments.GetAppointmentByDateAndNoRownumber(day).Select(a => a.fldId));
            appointments.UpdateSent(early);
            Assert.Equal(new[] { done, late }, appointments.GetAppointmentByDateAndNoRownumber(day).Select(a => a.fldId));
        }

        [Fact]
        public void Job14_AppointmentsByNameOrPhone()
        {
            appointment_Factory appointments = new appointment_Factory();
            // The customer is given only a name and phone here.
            int owner = new customer_factory().Insert(new tblCustomer { fldName = "Kx14 Ejer", fldPhone = "14141414" });
            int second = Appointment(owner, new DateTime(2030, 2, 2), 9, text: "Kontrol");
            int first = Appointment(owner, new DateTime(2030, 2, 1), 9);

            // Results are sorted by date, so first (1 Feb) comes before second (2 Feb) even though
            // second was inserted earlier.
            Assert.Equal(new[] { first, second }, appointments.GetAppointmentByNameorPhone("Kx14").Select(a => a.fldId));
            var byPhone = appointments.GetAppointmentByNameorPhone("14141414");
            Assert.Equal(("Kx14 Ejer", "Kontrol"), (byPhone[1].fldName, byPhone[1].fldText));
            // No match gives null, not an empty list.
            Assert.Null(appointments.GetAppointmentByNameorPhone("Kx14 nobody"));
        }

        [Fact]
        public void Job15_AnimalsBookedOnAnAppointment()
        {
            appointment_Factory appointments = new appointment_Factory();
            appointmentAnimalReferenceFactory references = new appointmentAnimalReferenceFactory();
            int owner = AnimalTests.Owner("Kx15");
            int dog = AnimalTests.Animal(owner, "Kx15 Hund");
            int cat = AnimalTests.Animal(owner, "Kx15 Kat", race: "Huskat");
            int booked = Appointment(owner, new DateTime(2030, 3, 1), 9);
            int other = Appointment(owner, new DateTime(2030, 3, 2), 9);
            int reference = references.Insert(new tblAppointments_AnimalReferences { tblAppointmentsfldId = booked, tblAnimalfldId = dog });
            references.Insert(new tblAppointments_AnimalReferences { tblAppointmentsfldId = booked, tblAnimalfldId = cat });
            references.Insert(new tblAppointments_AnimalReferences { tblAppointmentsfldId = other, tblAnimalfldId = cat });

            // The animals come in reference insertion order. Each row carries the link's own id as
            // fldReferenceId, here the id returned by the first Insert.
            var animals = appointments.GetAnimalsByApointmentId(booked);
            Assert.Equal(new[] { dog, cat }, animals.Select(a => a.fldId));
            Assert.Equal(("Kx15 Hund", reference, owner), (animals[0].fldName, animals[0].fldReferenceId, animals[0].tblCustomerfldId));
            Assert.Equal("Huskat", animals[1].fldRace);

            // Only the references of the given appointment go: the cat stays booked on the other
            // appointment.
            references.DeleteReferenceByApointmentId(booked);
            Assert.Empty(appointments.GetAnimalsByApointmentId(booked));
            Assert.Single(appointments.GetAnimalsByApointmentId(other));
        }
    }
}
