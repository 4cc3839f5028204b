/*
 * Plain data holder: an id, a text and an integer type, no logic.
 */
namespace Repository
{
    public class tblAutocomplete
    {
        public int fldId { get; set; }
        public string fldText { get; set; }
        public int fldType { get; set; }
    }
}
