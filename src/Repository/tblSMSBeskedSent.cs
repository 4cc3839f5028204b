/*
 * Plain data holder like tblSMSBesked but without fldProcessed; fldDate stays a DateTime.
 */
using System;

namespace Repository
{
    public class tblSMSBeskedSent
    {
        public int fldId { get; set; }

        public string fldtlf { get; set; }

        public string fldBesked { get; set; }

        public DateTime fldDate { get; set; }
    }
}
