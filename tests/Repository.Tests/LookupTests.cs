/*
 * Covers the smaller lookups: user login, autocomplete words, pharmacies, animal images, program
 * versions and their changes, and customers' cars. Each test inserts its own rows and checks what
 * the lookup returns. The login test stores a password already hashed with HashCode.
 */
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    [Collection("db")]
    public class LookupTests
    {
        [Fact]
        public void Job31_LogIn()
        {
            UserFactory users = new UserFactory();
            // The password is stored hashed, while Login and GetUser are given the plain text.
            int id = users.Insert(new tblUser { fldUserName = "dyrlaege", fldPassWord = users.HashCode("hemmelig") });

            Assert.True(new User_Factory().Login("dyrlaege", "hemmelig"));
            Assert.True(users.Login("dyrlaege", "hemmelig"));
            tblUser user = users.GetUser("dyrlaege", "hemmelig");
            Assert.Equal((id, "dyrlaege"), (user.fldId, user.fldUserName));

            Assert.False(new User_Factory().Login("dyrlaege", "forkert"));
            // Passwords are case-sensitive.
            Assert.False(users.Login("dyrlaege", "Hemmelig"));
            tblUser nobody = users.GetUser("dyrlaege", "forkert");
            // A failed lookup returns an empty user with id 0 and a null name rather than null.
            Assert.Equal((0, null), (nobody.fldId, nobody.fldUserName));
        }

        [Fact]
        public void Job32_Autocomplete_WordsThatStartWithTheText()
        {
            Autocomplete_Factory words = new Autocomplete_Factory();
            int metacam = words.Insert(new tblAutocomplete { fldText = "Metacam", fldType = 1 });
            int metronidazol = words.Insert(new tblAutocomplete { fldText = "Metronidazol", fldType = 1 });
            words.Insert(new tblAutocomplete { fldText = "Metacam", fldType = 2 });
            words.Insert(new tblAutocomplete { fldText = "Dexametason", fldType = 1 });

            // The check matches a prefix within one type. ametason sits inside Dexametason but
            // fails, and no type 2 word starts with Metr.
            Assert.True(words.Checkifexists("Meta", 1));
            Assert.False(words.Checkifexists("ametason", 1));
            Assert.False(words.Checkifexists("Metr", 2));
            var found = words.Search("met", 1);
            // Lowercase met matches from the start of a word, in insertion order. It leaves out
            // Dexametason and the type 2 Metacam.
            Assert.Equal(new[] { metacam, metronidazol }, found.Select(w => w.fldId));
            Assert.Equal(("Metacam", 1), (found[0].fldText, found[0].fldType));
        }

        [Fact]
        public void Job33_KnownPharmacy()
        {
            apotek_factory apoteker = new apotek_factory();
            apoteker.Insert(new tblApotek { fldApotek = "Svane Apotek" });

            // Surrounding spaces are ignored, but a partial name does not count.
            Assert.True(apoteker.Checkifexists("  Svane Apotek "));
            Assert.False(apoteker.Checkifexists("Svane"));
        }

        [Fact]
        public void Job34_AnAnimalsImages()
        {
            image_factory images = new image_factory();
            // The animal ids are plain numbers with no animal row behind them.
            int first = images.Insert(new tblImage { tblAnimalfldId = 3401, fldImage = "bella1.jpg" });
            int second = images.Insert(new tblImage { tblAnimalfldId = 3401, fldImage = "bella2.jpg" });
            images.Insert(new tblImage { tblAnimalfldId = 3402, fldImage = "mis.jpg" });

            var list = images.GetImagesByAnimalId(3401);
            // Only this animal's images come back, in insertion order.
            Assert.Equal(new[] { first, second }, list.Select(i => i.fldId));
            Assert.Equal(new[] { "bella1.jpg", "bella2.jpg" }, list.Select(i => i.fldImage));
        }

        [Fact]
        public void Job35_ProgramVersionsAndChanges()
        {
            VersionFactory versions = new VersionFactory();
            int v1 = versions.Insert(new tblVersion { fldVersion = "1.2.0", fldSize = 10.5m });
            int v3 = versions.Insert(new tblVersion { fldVersion = "1.4.1", fldSize = 12.25m });
            // Versions are inserted out of order: 1.2.0, then 1.4.1, then 1.3.0.
            int v2 = versions.Insert(new tblVersion { fldVersion = "1.3.0", fldSize = 11m });
            Repo<tblVersionChanges> changes = new Repo<tblVersionChanges>();
            int change = changes.Insert(new tblVersionChanges { fldVersionId = v3, fldVersionChange = "Ny fakturaliste" });
            changes.Insert(new tblVersionChanges { fldVersionId = v1, fldVersionChange = "Første version" });

            tblVersion newest = versions.GetNewestVersion();
            // The newest is 1.4.1, although it is not the last one inserted.
            Assert.Equal((v3, "1.4.1", 12.25m), (newest.fldId, newest.fldVersion, newest.fldSize));
            // GetAll lists the versions in reverse insertion order.
            Assert.Equal(new[] { v2, v3, v1 }, versions.GetAll().Select(v => v.fldId));
            tblVersionChanges only = versions.GetAllChangesByVersionId(v3).Single();
            Assert.Equal((change, v3, "Ny fakturaliste"), (only.fldId, only.fldVersionId, only.fldVersionChange));
        }

        [Fact]
        public void Job36_ACustomersCars()
        {
            CarFactory cars = new CarFactory();
            int car = cars.Insert(new tblCar { tblCustomerid = 3601, fldCarBrand = "Volvo", fldCarModel = "V70", fldRegistration = "AB 12 345", fldStelnr = "YV1", fldMotorKode = "B5254", fldYear = "2004" });
            cars.Insert(new tblCar { tblCustomerid = 3602, fldCarBrand = "Ford" });

            tblCar found = cars.GetCarsByCustomerId(3601).Single();
            // Every car field round-trips, and the other customer's car is left out.
            Assert.Equal((car, "Volvo", "V70", "AB 12 345", "YV1", "B5254", "2004", 3601), (found.fldId, found.fldCarBrand, found.fldCarModel, found.fldRegistration, found.fldStelnr, found.fldMotorKode, found.fldYear, found.tblCustomerid));
        }
    }
}
