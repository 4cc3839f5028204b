/*
 * Plain data holder: id, a fldPayment string and an offline flag.
 */
namespace Repository
{
    public class tblPayment
    {
        public int fldId { get; set; }
        public string fldPayment { get; set; }
        public bool fldOffline { get; set; }
    }
}
