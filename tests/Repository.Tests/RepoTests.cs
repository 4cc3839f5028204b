using System;
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    [Collection("db")]
    public class RepoTests
    {
        [Fact]
        public void Job1_InsertGetUpdateGetAllDelete()
        {
            Repo<tblCustomer> customers = new Repo<tblCustomer>();
            int id = customers.Insert(new tblCustomer { fldName = "Hansen", fldAddress = "Vej 1", fldPhone = "11223344", fldArchived = 1, fldOffline = true });
            tblCustomer customer = customers.Get(id);
            Assert.Equal(("Hansen", "Vej 1", "11223344", 1, true, false), (customer.fldName, customer.fldAddress, customer.fldPhone, customer.fldArchived, customer.fldOffline, customer.fldDeleted));

            customer.fldName = "Jensen";
            customers.Update(customer);
            Assert.Equal("Jensen", customers.GetAll().Single(c => c.fldId == id).fldName);

            Repo<tblAppointments> appointments = new Repo<tblAppointments>();
            DateTime date = new DateTime(2026, 3, 4);
            int appointmentId = appointments.Insert(new tblAppointments { tblCustomerfldId = id, fldDate = date, fldTime = new TimeSpan(9, 30, 0), fldText = "Vaccination", fldRowNumber = 2, fldSent = true });
            Assert.True(appointmentId > 0);
            tblAppointments appointment = appointments.Get(appointmentId);
            Assert.Equal((id, date, new TimeSpan(9, 30, 0), "Vaccination", 2, true, false), (appointment.tblCustomerfldId, appointment.fldDate, appointment.fldTime, appointment.fldText, appointment.fldRowNumber, appointment.fldSent, appointment.fldDone));

            appointments.Delete(appointmentId);
            Assert.Equal(0, appointments.Get(appointmentId).fldId);
            customers.Delete(id);
            Assert.DoesNotContain(customers.GetAll(), c => c.fldId == id);
        }
    }
}
