/*
 * Plain data holder in which every item value, including fldItemAntal and fldItemPris, is a
 * string, so no numeric parsing happens here.
 */
namespace Repository
{
    public class tblTemplateItem
    {
        public int fldId { get; set; }
        public string fldItemName { get; set; }
        public string fldItemYdelse { get; set; }
        public string fldItemType { get; set; }
        public string fldItemAntal { get; set; }
        public string fldItemPris { get; set; }
        public int tblTemplateId { get; set; }
    }
}
