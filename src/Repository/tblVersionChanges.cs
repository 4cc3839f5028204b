/*
 * Plain data holder; fldVersionId holds the id passed to GetAllChangesByVersionId.
 */
namespace Repository
{
    public class tblVersionChanges
    {
        public int fldId { get; set; }
        public int fldVersionId { get; set; }
        public string fldVersionChange { get; set; }
    }
}
