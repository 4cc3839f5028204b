/*
 * Plain data holder; fldDate is a DateTime here, while tblSMSBeskedReturn holds it as a string.
 */
using System;

namespace Repository
{
    public class tblSMSBesked
    {
        public int fldId { get; set; }

        public string fldtlf { get; set; }

        public string fldBesked { get; set; }

        public bool fldProcessed { get; set; }

        public DateTime fldDate { get; set; }
    }
}
