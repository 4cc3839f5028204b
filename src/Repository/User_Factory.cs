using System;
using System.Data.SqlClient;
using System.Text;
using System.Security.Cryptography;

namespace Repository {
    public class User_Factory : Repo<tblUser> {
        public bool Login(string userName, string Password)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT * FROM tbluser where fldUserName = @username AND fldPassWord = @password", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@username", userName);
                cmd.Parameters.AddWithValue("@password", HashCode(Password));

                var Reader = cmd.ExecuteReader();
                var loggedIn = Reader.Read();
                Reader.Close();
                cmd.Connection.Close();

                return loggedIn;
            }
        }

        public string HashCode(string pass)
        {
            string hashString = "";
            try
            {
                SHA1 x = SHA1.Create();
                byte[] bs = new ASCIIEncoding().GetBytes(pass);
                x.ComputeHash(bs);
                hashString = Convert.ToBase64String(x.Hash);

            }
            catch (Exception)
            {
                throw;
            }

            return hashString;
        }
    }
}
