/*
 * Tests customer_factory's customer searches. Each test inserts customers through the Customer
 * helper, tagged with its own text such as Kx5, then asserts which rows a search returns, in what
 * order and across which pages. Deleted and archived values are set per row so each test shows
 * which rows a search leaves out.
 */
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    /// <summary>
    /// xUnit runs the classes of one named collection one after another. Rows from other tests may
    /// still be in the database, so every check is limited to rows carrying this test's tag.
    /// </summary>
    [Collection("db")]
    public class CustomerTests
    {
        /// <summary>
        /// Returns the id given by Insert. archived is a number, and Job6 shows values 0 and 1
        /// being listed apart from 2.
        /// </summary>
        private static int Customer(string name, string address, string phone, bool deleted = false, int archived = 0)
        {
            return new customer_factory().Insert(new tblCustomer { fldName = name, fldAddress = address, fldPhone = phone, fldDeleted = deleted, fldArchived = archived });
        }

        [Fact]
        public void Job5_SearchCustomers_MatchesAndOrders()
        {
            customer_factory customers = new customer_factory();
            // Kx5 appears in a name, an address or a phone, so the search has to cover all three
            // fields. Ed is deleted and must drop out of every result.
            Customer("Bo Kx5", "Cvej", "5510");
            Customer("Al Kx5", "Dvej", "5520");
            Customer("Cy", "Avej Kx5", "5530");
            Customer("Dan", "Bvej", "Kx5 5540");
            Customer("Ed Kx5", "Evej", "5550", deleted: true);

            // Lowercase kx5 still matches Kx5, so case is ignored. Order code 0 ascending lists
            // the names from Al to Dan.
            Assert.Equal(new[] { "Al Kx5", "Bo Kx5", "Cy", "Dan" }, customers.SearchCustomers("kx5", 0, true).Select(c => c.fldName));
            // Order code 1 descending sorts by address, so Dvej comes before Cvej.
            Assert.Equal(new[] { "Dvej", "Cvej", "Bvej", "Avej Kx5" }, customers.SearchCustomers("Kx5", 1, false).Select(c => c.fldAddress));
            // The phone-and-name search drops Cy, whose only match is in its address, and lists
            // the rest by name descending.
            Assert.Equal(new[] { "Dan", "Bo Kx5", "Al Kx5" }, customers.SearchCustomersByPhoneANDName("Kx5", 0, false).Select(c => c.fldName));
            Assert.Equal(new[] { "Bvej", "Cvej", "Dvej" }, customers.SearchCustomersByPhoneANDName("Kx5", 1, true).Select(c => c.fldAddress));
            // A full name narrows the result to one row, and its phone confirms that the row is
            // Al.
            Assert.Equal("5520", customers.SearchCustomers("Al Kx5", 0, true).Single().fldPhone);
        }

        [Fact]
        public void Job6_SearchCustomers2_ActiveOrArchivedPages()
        {
            customer_factory customers = new customer_factory();
            // The expected pages show archived 0 and 1 in the non-archived list and 2 in the
            // archived list. F is deleted and must appear in neither.
            Customer("Kx6 A", "Vej", "1", archived: 0);
            Customer("Kx6 B", "Vej", "2", archived: 1);
            Customer("Kx6 C", "Vej", "3", archived: 0);
            Customer("Kx6 D", "Vej", "4", archived: 2);
            Customer("Kx6 E", "Vej", "5", archived: 2);
            Customer("Kx6 F", "Vej", "6", deleted: true);

            // Pages start at 1. Page 1 of size 2 holds A and B in name order, and page 2 holds the
            // remaining C.
            Assert.Equal(new[] { "Kx6 A", "Kx6 B" }, customers.SearchCustomers2("Kx6", 1, 2, false).Select(c => c.fldName));
            Assert.Equal(new[] { "Kx6 C" }, customers.SearchCustomers2("Kx6", 2, 2, false).Select(c => c.fldName));
            Assert.Equal(new[] { "Kx6 D", "Kx6 E" }, customers.SearchCustomers2("Kx6", 1, 2, true).Select(c => c.fldName));
            // The page count rounds up. Three non-archived rows over pages of 2 give 2 pages, and
            // the two archived rows give 1.
            Assert.Equal(2, customers.SeachCustomers2PageCount("Kx6", 2, false));
            Assert.Equal(1, customers.SeachCustomers2PageCount("Kx6", 2, true));
        }

        [Fact]
        public void Job7_SearchDeletedCustomers_Pages()
        {
            customer_factory customers = new customer_factory();
            // The rows are inserted out of name order, so the result order must come from sorting.
            // D is not deleted and must be left out.
            Customer("Kx7 C", "Vej", "1", deleted: true);
            Customer("Kx7 A", "Vej", "2", deleted: true);
            Customer("Kx7 B", "Vej", "3", deleted: true);
            Customer("Kx7 D", "Vej", "4");

            Assert.Equal(new[] { "Kx7 A", "Kx7 B" }, customers.SearchDeletedCustomers("Kx7", 1, 2).Select(c => c.fldName));
            Assert.Equal(new[] { "Kx7 C" }, customers.SearchDeletedCustomers("Kx7", 2, 2).Select(c => c.fldName));
            // There are three deleted rows, so 3/2 rounds up to 2 pages and 3/3 gives 1.
            Assert.Equal(2, customers.SeachDeletedCustomersPageCount("Kx7", 2));
            Assert.Equal(1, customers.SeachDeletedCustomersPageCount("Kx7", 3));
        }

        [Fact]
        public void Job8_SearchCustomerByPhone_NeedsPhoneRow()
        {
            customer_factory customers = new customer_factory();
            int withPhone = Customer("Kx8 A", "Havnevej 8", "88990011");
            Customer("Kx8 B", "Vej", "88990022");
            // Only A gets a tblPhone row pointing at it, although both customers have a phone in
            // their own record.
            new Repo<tblPhone>().Insert(new tblPhone { tblCustomerfldId = withPhone });

            tblCustomer found = customers.SearchCustomerByPHone("88990011");
            Assert.Equal((withPhone, "Kx8 A", "Havnevej 8"), (found.fldId, found.fldName, found.fldAddress));
            // B has no tblPhone row, so the lookup yields a customer object with id 0 rather than
            // null.
            Assert.Equal(0, customers.SearchCustomerByPHone("88990022").fldId);
        }

        [Fact]
        public void Job9_GetAll_ActiveCustomersOnly()
        {
            int active = Customer("Kx9 A", "Vej", "1");
            int archived = Customer("Kx9 B", "Vej", "2", archived: 1);
            int deleted = Customer("Kx9 C", "Vej", "3", deleted: true);

            // The list must hold the active row and leave out both the archived and the deleted
            // one.
            var all = new customer_factory().GetAll();
            Assert.Contains(all, c => c.fldId == active && c.fldName == "Kx9 A" && !c.fldDeleted);
            Assert.DoesNotContain(all, c => c.fldId == archived || c.fldId == deleted);
        }
    }
}
