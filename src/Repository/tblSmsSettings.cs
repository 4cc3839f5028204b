/*
 * Plain data holder: fldId, four string settings and three bool switches, fldAutoSendVaccination,
 * fldAutoSendReminders and fldSendMassSmsMessages; no logic.
 */
namespace Repository
{
    public class tblSmsSettings
    {
        public int fldId { get; set; }

        public string fldVaccinationText { get; set; }

        public string fldSmsText { get; set; }

        public string fldSmsLogin { get; set; }

        public string fldSmsPassword { get; set; }

        public bool fldAutoSendVaccination { get; set; }

        public bool fldAutoSendReminders { get; set; }

        public bool fldSendMassSmsMessages { get; set; }
    }
}
