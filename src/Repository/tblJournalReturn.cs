/*
 * Same properties as tblJournal with fldOwnerName and fldAnimalName added, so a row can carry
 * names alongside tblAnimalfldId; no logic.
 */
using System;

namespace Repository
{
    public class tblJournalReturn
    {
        public int fldId { get; set; }
        public int tblAnimalfldId { get; set; }
        public string fldTekst { get; set; }
        public DateTime fldDate { get; set; }
        public bool fldOffline { get; set; }
        public string fldOwnerName { get; set; }
        public string fldAnimalName { get; set; }
    }
}
