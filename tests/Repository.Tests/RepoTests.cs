/*
 * Exercises the generic Repo<T> against a live database. Insert returns the new id, and Get,
 * GetAll, Update and Delete round-trip rows. GetPagedData cuts rows into 1-based pages,
 * GetNavigation renders pager HTML, and getnewid derives the next invoice number. Several exact
 * assertions hold only when the table starts with no other rows.
 */
using System;
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    /// <summary>
    /// Joining the db collection shares one database fixture with the other classes, and xUnit runs
    /// tests in one collection one at a time.
    /// </summary>
    [Collection("db")]
    public class RepoTests
    {
        [Fact]
        public void Job1_InsertGetUpdateGetAllDelete()
        {
            Repo<tblCustomer> customers = new Repo<tblCustomer>();
            int id = customers.Insert(new tblCustomer { fldName = "Hansen", fldAddress = "Vej 1", fldPhone = "11223344", fldArchived = 1, fldOffline = true });
            tblCustomer customer = customers.Get(id);
            // Fields the initializer left unset come back as defaults: fldDeleted is false and
            // fldEmail is null.
            Assert.Equal(("Hansen", "Vej 1", "11223344", 1, true, false, null), (customer.fldName, customer.fldAddress, customer.fldPhone, customer.fldArchived, customer.fldOffline, customer.fldDeleted, customer.fldEmail));

            customer.fldName = "Jensen";
            customers.Update(customer);
            // Single finds exactly one row with this id and it has the new name, so Update rewrote
            // the existing row rather than adding one.
            Assert.Equal("Jensen", customers.GetAll().Single(c => c.fldId == id).fldName);

            Repo<tblAppointments> appointments = new Repo<tblAppointments>();
            DateTime date = new DateTime(2026, 3, 4);
            int appointmentId = appointments.Insert(new tblAppointments { tblCustomerfldId = id, fldDate = date, fldTime = new TimeSpan(9, 30, 0), fldText = "Vaccination", fldRowNumber = 2, fldSent = true });
            Assert.True(appointmentId > 0);
            tblAppointments appointment = appointments.Get(appointmentId);
            Assert.Equal((id, date, new TimeSpan(9, 30, 0), "Vaccination", 2, true, false), (appointment.tblCustomerfldId, appointment.fldDate, appointment.fldTime, appointment.fldText, appointment.fldRowNumber, appointment.fldSent, appointment.fldDone));

            appointments.Delete(appointmentId);
            // Get of a deleted id yields an object whose fldId is 0 rather than null.
            Assert.Equal(0, appointments.Get(appointmentId).fldId);
            customers.Delete(id);
            Assert.DoesNotContain(customers.GetAll(), c => c.fldId == id);
        }

        [Fact]
        public void Job2_GetPagedData_GivesEachPageInIdOrder()
        {
            Repo<tblFile> files = new Repo<tblFile>();
            int[] ids = Enumerable.Range(1, 5).Select(i => files.Insert(new tblFile { fldFilename = "file" + i, fldSize = i })).ToArray();

            // Pages are 1-based. With five rows at 2 per page, page 1 holds rows 1–2, page 2 holds
            // rows 3–4 and page 3 holds only row 5, all in id order.
            Assert.Equal(ids.Take(2), files.GetPagedData(1, 2).Select(f => f.fldId));
            Assert.Equal(new[] { "file3", "file4" }, files.GetPagedData(2, 2).Select(f => f.fldFilename));
            Assert.Equal(new[] { 5 }, files.GetPagedData(3, 2).Select(f => f.fldSize));
        }

        [Fact]
        public void Job3_GetNavigation_PlainAndLimitedLinks()
        {
            Repo<tblSettings> settings = new Repo<tblSettings>();
            for (int i = 0; i < 12; i++)
            {
                settings.Insert(new tblSettings { fldVersion = "v" + i });
            }
            const string gap = " &nbsp;&nbsp;&nbsp;";

            // 12 rows at 12 per page make a single page, which renders only <br/> in both plain
            // and limited mode.
            Assert.Equal("<br/>", settings.GetNavigation(1, 12, "list.aspx", false));
            Assert.Equal("<br/>", settings.GetNavigation(1, 20, "list.aspx", true));
            string plain = "<a href=list.aspx?page=1 class=\"prevLink\">Previous</a>" + gap + "<a href=list.aspx?page=1 class=\"numberLinks\">1</a>" + gap +
                "<span class=\"activLink\">2</span>" + gap + "<a href=list.aspx?page=3 class=\"numberLinks\">3</a>" + gap +
                "<a href=list.aspx?page=3 class=\"nextLink\">Next</a>" + gap + "<br/>";
            // At 5 per page, 12 rows need 3 pages. The current page 2 is an unlinked activLink
            // span, with Previous pointing to 1 and Next to 3.
            Assert.Equal(plain, settings.GetNavigation(2, 5, "list.aspx", false));
            // Page 0 is shown as page 1.
            Assert.StartsWith("<span class=\"activLink\">1</span>", settings.GetNavigation(0, 5, "list.aspx", false));

            // In limited mode at 2 per page there are 6 pages. The url already has a query, so
            // page is joined with & instead of ?.
            string first = settings.GetNavigation(2, 2, "list.aspx?id=4", true);
            Assert.StartsWith("<a href=list.aspx?id=4&page=1 class=\"prevLink\">Previous</a>", first);
            Assert.Contains("<a href=list.aspx?id=4&page=5 class=\"numberLinks\">5</a>", first);
            Assert.DoesNotContain("page=6 class=\"numberLinks\"", first);
            Assert.EndsWith("<a href=list.aspx?id=4&page=3 class=\"nextLink\">Next</a>" + gap + "<a href=list.aspx?id=4&page=6 class=\"nextLink\">Last</a>" + gap + "<br/>", first);

            // On page 5 a First link comes before Previous, the number links start at 2, and Last
            // is left out.
            string late = settings.GetNavigation(5, 2, "list.aspx", true);
            Assert.StartsWith("<a href=list.aspx?page=1 class=\"prevLink\">First</a>" + gap + "<a href=list.aspx?page=4 class=\"prevLink\">Previous</a>" + gap + "<a href=list.aspx?page=2 class=\"numberLinks\">2</a>", late);
            Assert.Contains("<span class=\"activLink\">5</span>", late);
            Assert.DoesNotContain("Last", late);
        }

        [Fact]
        public void Job4_Getnewid_IsHighestInvoiceNumberPlusOne()
        {
            Repo<tblFaktura> fakturas = new Repo<tblFaktura>();
            int next = fakturas.getnewid();
            fakturas.Insert(new tblFaktura { fldFakturaNr = next + 40, fldDate = DateTime.Today });
            fakturas.Insert(new tblFaktura { fldFakturaNr = next + 10, fldDate = DateTime.Today });

            // getnewid uses the highest invoice number, not the latest inserted. next+40 beats the
            // later next+10, giving next+41.
            Assert.Equal(next + 41, fakturas.getnewid());
        }
    }
}
