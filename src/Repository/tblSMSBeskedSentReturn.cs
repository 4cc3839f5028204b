/*
 * tblSMSBeskedSent with fldDate as a string plus fldCustomerid and fldCustomerName; holds no
 * logic.
 */
namespace Repository
{
    public class tblSMSBeskedSentReturn
    {
        public int fldId { get; set; }

        public string fldtlf { get; set; }

        public string fldBesked { get; set; }

        public int fldCustomerid { get; set; }

        public string fldCustomerName { get; set; }

        public string fldDate { get; set; }
    }
}
