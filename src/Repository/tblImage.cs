/*
 * Plain data holder whose fldImage is held as a string, tied to tblAnimalfldId.
 */
namespace Repository
{
    public class tblImage
    {
        public int fldId { get; set; }
        public int tblAnimalfldId { get; set; }
        public string fldImage { get; set; }
        public bool fldOffline { get; set; }
    }
}
