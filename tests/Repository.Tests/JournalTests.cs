/*
 * Checks journalFactory's per-animal journal lists and its text and race searches. Owners and
 * animals come from AnimalTests, and entries come from the Journal helper. Entries are inserted
 * out of date order, so the results prove sorting by date and time rather than by insertion.
 */
using System;
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    [Collection("db")]
    public class JournalTests
    {
        private static int Journal(int animal, DateTime date, string text)
        {
            return new journalFactory().Insert(new tblJournal { tblAnimalfldId = animal, fldDate = date, fldTekst = text });
        }

        [Fact]
        public void Job16_AnAnimalsJournal_NewestFirst()
        {
            journalFactory journals = new journalFactory();
            int animal = AnimalTests.Animal(AnimalTests.Owner("Kx16"), "Kx16");
            int older = Journal(animal, new DateTime(2029, 1, 5, 10, 0, 0), "Vaccination");
            int newest = Journal(animal, new DateTime(2029, 4, 1, 9, 30, 0), "Kontrol");
            // This entry is inserted last but dated between the other two, so the list must be
            // sorted newest first.
            int middle = Journal(animal, new DateTime(2029, 2, 1), "Tandrens");
            Journal(AnimalTests.Animal(AnimalTests.Owner("Kx16 b"), "Kx16 b"), new DateTime(2030, 1, 1), "Andet dyr");

            var list = journals.GetJournalsByAnimalId(animal);
            Assert.Equal(new[] { newest, middle, older }, list.Select(j => j.fldId));
            Assert.Equal((new DateTime(2029, 4, 1, 9, 30, 0), "Kontrol"), (list[0].fldDate, list[0].fldTekst));
            tblJournal latest = journals.GetNewestJournalByAnimalId(animal);
            Assert.Equal((new DateTime(2029, 4, 1, 9, 30, 0), "Kontrol"), (latest.fldDate, latest.fldTekst));
            // An animal without entries gives an object with null text rather than null.
            Assert.Null(journals.GetNewestJournalByAnimalId(-1).fldTekst);
        }

        [Fact]
        public void Job17_SearchJournals_ByTextOrAnimal()
        {
            journalFactory journals = new journalFactory();
            int owner = AnimalTests.Owner("Kx17 Ejer");
            int dog = AnimalTests.Animal(owner, "Kx17 Hund");
            int cat = AnimalTests.Animal(owner, "Mis", race: "Huskat");
            Journal(dog, new DateTime(2028, 1, 1), "Halter");
            Journal(cat, new DateTime(2028, 2, 1), "Kx17 opkast");
            Journal(cat, new DateTime(2028, 3, 1), "Kontrol");
            Journal(AnimalTests.Animal(owner, "Kx17 Slettet", deleted: true), new DateTime(2028, 4, 1), "Kx17");
            // Both entries match kx17 but belong to a deleted animal or a deleted owner, so the
            // search must skip them.
            Journal(AnimalTests.Animal(AnimalTests.Owner("Kx17 Slettet", deleted: true), "Kx17 Emil"), new DateTime(2028, 5, 1), "Kx17");

            var found = journals.SearchJournals("kx17");
            // Case is ignored. Matches come from the entry text or the animal name but not the
            // owner name, which is why the cat's Kontrol entry is missing. Results are newest
            // first.
            Assert.Equal(new[] { "Kx17 opkast", "Halter" }, found.Select(j => j.fldTekst));
            // Here fldId holds the owner's id, not the journal's.
            Assert.Equal(("Mis", "Kx17 Ejer", owner, new DateTime(2028, 2, 1)), (found[0].fldAnimalName, found[0].fldOwnerName, found[0].fldId, found[0].fldDate));
            // Results are filtered to this owner because other tests may have added Huskat
            // animals.
            Assert.Equal(new[] { "Kontrol", "Kx17 opkast" }, journals.SearchAnimals("Huskat").Where(j => j.fldOwnerName == "Kx17 Ejer").Select(j => j.fldTekst));
        }
    }
}
