/*
 * Plain data holder; Login matches fldPassWord against HashCode output, a Base64 string.
 */
namespace Repository {
    public class tblUser {
        public int fldId { get; set; }
        public string fldUserName { get; set; }
        public string fldPassWord { get; set; }
        public bool fldOffline { get; set; }
    }
}
