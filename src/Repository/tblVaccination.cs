/*
 * Plain data holder; fldSent is a bool here, whereas tblVaccinationReturn holds display text under
 * that name.
 */
using System;

namespace Repository
{
    public class tblVaccination
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public DateTime fldDate { get; set; }
        public bool fldOffline { get; set; }
        public bool fldSent { get; set; }
    }
}
