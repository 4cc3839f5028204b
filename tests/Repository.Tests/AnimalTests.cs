/*
 * Tests the animal factory's queries for one owner and its text search. The two helpers insert
 * owners and animals through the factories and return the new ids, and the tests compare query
 * results to those ids. Each test marks its rows with its own prefix (Kx10, Kx11), so its owner
 * ids and search terms pick out only the rows it made.
 */
using System;
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection don't run their tests in parallel with each other.
    /// </summary>
    [Collection("db")]
    public class AnimalTests
    {
        /// <summary>
        /// Also used by AppointmentTests. Type "Hund" and birth date "2020" are fixed, and Insert's
        /// return value, the new row's id, is what the assertions compare against.
        /// </summary>
        internal static int Animal(int owner, string name, string race = "Labrador", bool deleted = false, string ekstra = "", string animalId = "")
        {
            return new Animal_Factory().Insert(new tblAnimal { tblCustomerfldId = owner, fldName = name, fldRace = race, fldType = "Hund", fldBirthDate = "2020", fldEkstra = ekstra, fldAnimalId = animalId, fldDeleted = deleted });
        }

        internal static int Owner(string name, bool deleted = false)
        {
            return new customer_factory().Insert(new tblCustomer { fldName = name, fldAddress = "Vej", fldPhone = "1", fldDeleted = deleted });
        }

        [Fact]
        public void Job10_AnOwnersAnimals()
        {
            Animal_Factory animals = new Animal_Factory();
            int owner = Owner("Kx10");
            int first = Animal(owner, "Fido");
            Animal(owner, "Gone", deleted: true);
            int second = Animal(owner, "Rex");
            int third = Animal(owner, "Sif");
            Animal(Owner("Kx10 other"), "Other");

            // Expected: the deleted animal and the other owner's animal are left out, and the rest
            // come in insertion (id) order.
            var all = animals.GetAnimalsByUserId(owner);
            Assert.Equal(new[] { first, second, third }, all.Select(a => a.fldId));
            Assert.Equal(("Fido", "Labrador", "Hund", "2020"), (all[0].fldName, all[0].fldRace, all[0].fldType, all[0].fldBirthDate));
            // Pages count from 1: page 1 of size 2 gives the first two animals, and page 2 gives
            // the one left over. The count of 3 leaves out the deleted animal.
            Assert.Equal(new[] { "Fido", "Rex" }, animals.GetAnimalsByUserIdWithPaging(owner, 1, 2).Select(a => a.fldName));
            Assert.Equal(new[] { "Sif" }, animals.GetAnimalsByUserIdWithPaging(owner, 2, 2).Select(a => a.fldName));
            Assert.Equal(3, animals.GetCount(owner));
        }

        [Fact]
        public void Job11_SearchAnimals_WithOwnerName()
        {
            Animal_Factory animals = new Animal_Factory();
            int owner = Owner("Kx11 Ejer");
            int byName = Animal(owner, "Kx11 Bella");
            int byRace = Animal(owner, "Alf", race: "Kx11 Puddel");
            int byEkstra = Animal(owner, "Cato", ekstra: "Kx11 bider");
            int byId = Animal(owner, "Dino", animalId: "Kx11-77");
            Animal(owner, "Kx11 Slettet", deleted: true);
            Animal(Owner("Kx11 Slettet ejer", deleted: true), "Kx11 Emil");

            // Matches are case-insensitive, with "kx11" finding "Kx11". A match in the name, race,
            // extra text or animal id is enough. Deleted animals and animals of a deleted owner
            // are left out.
            var found = animals.SearchAnimals("kx11");
            // Unpaged results come newest id first: byId was inserted last, so it leads.
            Assert.Equal(new[] { byId, byEkstra, byRace, byName }, found.Select(a => a.fldId));
            Assert.Equal(("Kx11 Ejer", owner, "Kx11-77"), (found.First(a => a.fldId == byId).fldCustomerName, found.First(a => a.fldId == byId).tblCustomerfldId, found.First(a => a.fldId == byId).fldAnimalId));

            // The paged search sorts by name instead, so page 1 is Alf, Cato and page 2 is Dino,
            // Kx11 Bella.
            Assert.Equal(new[] { "Alf", "Cato" }, animals.SearchAnimals("Kx11", 1, 2).Select(a => a.fldName));
            Assert.Equal(new[] { "Dino", "Kx11 Bella" }, animals.SearchAnimals("Kx11", 2, 2).Select(a => a.fldName));
            // A page size of 0 throws. For 4 matches and size 2, the count is 2 pages; "Kx11
            // Puddel" has one match, which gives 1 page.
            Assert.Throws<DivideByZeroException>(() => animals.SearchAnimalPageCount("Kx11", 0));
            Assert.Equal(2, animals.SearchAnimalPageCount("Kx11", 2));
            Assert.Equal(1, animals.SearchAnimalPageCount("Kx11 Puddel", 2));
        }
    }
}
