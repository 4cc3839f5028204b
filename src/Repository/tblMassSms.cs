/*
 * Plain data holder with settable properties only: phone, message, customer id, a sent flag and a
 * DateTime, no logic.
 */
using System;

namespace Repository
{
    public class tblMassSms
    {
        public int fldId { get; set; }
        public string fldPhone { get; set; }
        public string fldMessage { get; set; }
        public int fldCustomerId { get; set; }
        public bool fldSent { get; set; }
        public DateTime fldDateTime { get; set; }
    }
}
