/*
 * Plain data holder of four strings plus fldId and tblTemplateid; no logic.
 */
namespace Repository
{
    public class TblTemplateRecept
    {
        public int fldId { get; set; }
        public string fldRecept { get; set; }
        public string fldDosis { get; set; }
        public string fldVarighed { get; set; }
        public string fldFor { get; set; }
        public int tblTemplateid { get; set; }
    }
}
