/*
 * Plain data holder; fldSize is an int here, unlike the decimal fldSize in tblVersion.
 */
namespace Repository
{
    public class tblFile
    {
        public int fldId { get; set; }
        public string fldFilename { get; set; }
        public int fldSize { get; set; }
        public int tblVersionid { get; set; }
    }
}
