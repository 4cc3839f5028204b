/*
 * Same fields as tblSMSBesked with fldDate as a string and fldCustomerid and fldCustomerName
 * added; no logic.
 */
namespace Repository
{
    public class tblSMSBeskedReturn
    {
        public int fldId { get; set; }

        public string fldtlf { get; set; }

        public string fldBesked { get; set; }

        public bool fldProcessed { get; set; }

        public int fldCustomerid { get; set; }

        public string fldCustomerName { get; set; }

        public string fldDate { get; set; }
    }
}
