/*
 * Plain data holder; fldSize is a decimal and fldVersion a string.
 */
namespace Repository
{
    public class tblVersion
    {
        public int fldId { get; set; }
        public string fldVersion { get; set; }
        public decimal fldSize { get; set; }
    }
}
