/*
 * Checks template lookups. Searches and per-type lists put higher-count templates first, GetAll
 * orders by template date, and UpdateCount adds one to the count. The item, journal-text and
 * recept factories each fetch the rows stored under one template id.
 */
using System;
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    [Collection("db")]
    public class TemplateTests
    {
        [Fact]
        public void Job29_Templates_MostUsedFirst()
        {
            template_factory templates = new template_factory();
            int kloer = templates.Insert(new tblTemplate { fldTemplateName = "Kloklip", fldTemplateCount = 2, fldTemplateDate = new DateTime(2026, 1, 1), fldTemplateType = 1 });
            int vaccine = templates.Insert(new tblTemplate { fldTemplateName = "Vaccine hund", fldTemplateCount = 2, fldTemplateDate = new DateTime(2026, 3, 1), fldTemplateType = 1 });
            int recept = templates.Insert(new tblTemplate { fldTemplateName = "Vaccine kat", fldTemplateCount = 5, fldTemplateDate = new DateTime(2026, 2, 1), fldTemplateType = 2 });

            // The lowercase query still finds both Vaccine templates, with count 5 ahead of count
            // 2. Kloklip does not match.
            Assert.Equal(new[] { recept, vaccine }, templates.SearchTemplate("vaccine").Select(t => t.fldId));
            Assert.Equal(new[] { vaccine }, templates.SearchTemplateByType("Vaccine", 1).Select(t => t.fldId));
            // Both type-1 templates have count 2, and the later date breaks the tie: 1 March comes
            // before 1 January.
            Assert.Equal(new[] { vaccine, kloer }, templates.GetAllByType(1).Select(t => t.fldId));
            var all = templates.GetAll();
            // GetAll follows template date, newest first, not count. The order is March, February,
            // January, even though the February template has the highest count.
            Assert.Equal(new[] { vaccine, recept, kloer }, all.Select(t => t.fldId));
            Assert.Equal(("Vaccine hund", 2, new DateTime(2026, 3, 1)), (all[0].fldTemplateName, all[0].fldTemplateCount, all[0].fldTemplateDate));

            // UpdateCount raises Kloklip from 2 to 3, which moves it ahead of the other type-1
            // template.
            templates.UpdateCount(kloer);
            Assert.Equal(new[] { kloer, vaccine }, templates.GetAllByType(1).Select(t => t.fldId));
            Assert.Equal(3, templates.Get(kloer).fldTemplateCount);
        }

        [Fact]
        public void Job30_ATemplatesContents()
        {
            templateitem_factory items = new templateitem_factory();
            int first = items.Insert(new tblTemplateItem { tblTemplateId = 3001, fldItemName = "Rabies", fldItemYdelse = "Vaccination", fldItemType = "Medicin", fldItemAntal = "1", fldItemPris = "250" });
            int second = items.Insert(new tblTemplateItem { tblTemplateId = 3001, fldItemName = "Konsultation", fldItemAntal = "1", fldItemPris = "300" });
            items.Insert(new tblTemplateItem { tblTemplateId = 3002, fldItemName = "Andet" });
            int journal = new TemplateJournalItem_Factory().Insert(new tblJournalTemplateItem { tblTemplateId = 3001, fldText = "Vaccineret, rask dyr" });
            int recept = new ReceptJournalItem_factory().Insert(new TblTemplateRecept { tblTemplateid = 3001, fldRecept = "Metacam", fldDosis = "1 ml", fldVarighed = "5 dage", fldFor = "Smerter" });

            // Only the two items of template 3001 come back, in insert order; the 3002 item is
            // left out.
            var list = items.GetTemplateItemsByTemplateId(3001);
            Assert.Equal(new[] { first, second }, list.Select(i => i.fldId));
            Assert.Equal(("Rabies", "Vaccination", "Medicin", "1", "250"), (list[0].fldItemName, list[0].fldItemYdelse, list[0].fldItemType, list[0].fldItemAntal, list[0].fldItemPris));
            tblJournalTemplateItem text = new TemplateJournalItem_Factory().GetTemplateJournalItemByTemplateId(3001);
            Assert.Equal((journal, "Vaccineret, rask dyr"), (text.fldId, text.fldText));
            TblTemplateRecept item = new ReceptJournalItem_factory().GetTemplateReceptItemByTemplateId(3001);
            Assert.Equal((recept, "Metacam", "1 ml", "5 dage", "Smerter", 3001), (item.fldId, item.fldRecept, item.fldDosis, item.fldVarighed, item.fldFor, item.tblTemplateid));
            // Template 3002 has no recept, so the lookup returns an object with fldId 0 rather
            // than null.
            Assert.Equal(0, new ReceptJournalItem_factory().GetTemplateReceptItemByTemplateId(3002).fldId);
        }
    }
}
