/*
 * Checks a login by hashing the given password with HashCode and asking the database for a user
 * row whose name and stored hash both match.
 */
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
                // Any matching row counts as a successful login.
                var loggedIn = Reader.Read();
                Reader.Close();
                cmd.Connection.Close();

                return loggedIn;
            }
        }

        /// <summary>
        /// SHA-1 digest of the ASCII bytes, returned as Base64; the 20-byte digest always yields 28
        /// characters ending in one '='.
        /// </summary>
        public string HashCode(string pass)
        {
            SHA1 sha1 = SHA1.Create();
            byte[] bs = new ASCIIEncoding().GetBytes(pass);
            sha1.ComputeHash(bs);
            string hashString = Convert.ToBase64String(sha1.Hash);

            return hashString;
        }
    }
}
