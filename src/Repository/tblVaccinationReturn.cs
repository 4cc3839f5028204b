/*
 * Filled by Vaccination_Factory: fldSent holds text, fldSentBool a WPF Visibility, and each query
 * fills only some of the properties.
 */
using System;
using System.Windows;

namespace Repository
{
    public class tblVaccinationReturn
    {
        public int fldId { get; set; }
        public DateTime fldDate { get; set; }
        public string fldSent { get; set; }
        public Visibility fldSentBool { get; set; }
        public string fldPhone { get; set; }
        public int tblCustomerfldId { get; set; }
        public bool fldSentt { get; set; }
    }
}
