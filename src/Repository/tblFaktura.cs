/*
 * Plain data holder with settable properties only; fldDate is a DateTime and fldFakturaNr an int,
 * whereas tblFakturaReturn carries both as strings.
 */
using System;

namespace Repository
{
    public class tblFaktura
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public string fldFile { get; set; }
        public DateTime fldDate { get; set; }
        public decimal fldPrice { get; set; }
        public int tblPaymentfldId { get; set; }
        public bool fldOffline { get; set; }
        public int fldFakturaNr { get; set; }
        public decimal fldRestBetaling { get; set; }
        public bool fldChecked { get; set; }
    }
}
