/*
 * Plain data holder; TemplateJournalItem_Factory fills fldId and fldText but leaves tblTemplateId
 * at 0.
 */
namespace Repository
{
    public class tblJournalTemplateItem
    {
        public int fldId { get; set; }
        public string fldText { get; set; }
        public int tblTemplateId { get; set; }
    }
}
