/*
 * Plain data holder; template_factory's queries never select fldTemplateType, so objects it
 * returns keep that at 0.
 */
using System;

namespace Repository
{
    public class tblTemplate
    {
        public int fldId { get; set; }
        public string fldTemplateName { get; set; }
        public int fldTemplateCount { get; set; }
        public DateTime fldTemplateDate { get; set; }
        public int fldTemplateType { get; set; }
    }
}
