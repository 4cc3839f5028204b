/*
 * Counterpart of tblFaktura that carries fldDate and fldFakturanr as strings, adds fldName,
 * fldPhone, fldPayment, payment amounts and a WPF Visibility, and holds no logic.
 */
using System.Windows;

namespace Repository
{
    public class tblFakturaReturn
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public string fldFile { get; set; }
        public string fldDate { get; set; }
        public decimal fldPrice { get; set; }
        public int tblPaymentfldId { get; set; }
        public bool fldOffline { get; set; }
        public string fldName { get; set; }
        public string fldPhone { get; set; }
        public string fldPayment { get; set; }
        public int fldPaymentid { get; set; }
        public string fldFakturanr { get; set; }
        public bool fldprint { get; set; }
        public bool fldChecked { get; set; }
        public decimal fldRestBetaling { get; set; }
        public decimal fldIndbetalt { get; set; }
        public int tblBetalingsid { get; set; }
        /// <summary>
        /// System.Windows.Visibility ties this class to WPF, as tblVaccinationReturn is also tied.
        /// </summary>
        public Visibility visible { get; set; }
        public string fakturaType { get; set; }
    }
}
