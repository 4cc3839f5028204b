/*
 * Checks a user name and password against tbluser and loads the matching user. The stored password
 * is compared with the hash HashCode produces. Login and GetUser run the same query: Login only
 * reports whether a row came back, while GetUser copies that row's id and user name into a
 * tblUser.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;

namespace Repository
{
    //---------------------------
    // User repo class specific
    //---------------------------
    public class UserFactory : Repo <tblUser>
    {
        //------------------------
        // Check for login combo
        //------------------------
        public bool Login(string userName, string Password)
        {
            string sqlCommand = "SELECT * FROM tbluser where fldUserName = @username AND fldPassWord = @password";

            using (SqlCommand command = new SqlCommand(sqlCommand,CreateConnection()))
            {
                command.Parameters.AddWithValue("@username", userName);
                // The plain password never reaches the query. The stored fldPassWord must hold
                // exactly the Base64 text HashCode produces, or no row matches.
                command.Parameters.AddWithValue("@password", HashCode(Password));
                SqlDataReader reader = command.ExecuteReader();
                bool loggedIn = reader.Read();
                reader.Close();
                command.Connection.Close();
                return loggedIn;
            }
        }
        //------------------
        // Get user obj
        //------------------
        public tblUser GetUser(string userName, string Password)
        {
            string sqlCommand = "SELECT * FROM tbluser where fldUserName = @username AND fldPassWord = @password";

            using (SqlCommand command = new SqlCommand(sqlCommand, CreateConnection()))
            {
                command.Parameters.AddWithValue("@username", userName);
                command.Parameters.AddWithValue("@password", HashCode(Password));
                SqlDataReader reader = command.ExecuteReader();

                tblUser tblUser = new tblUser();
                // With no match, a new tblUser is still returned with its default values, so
                // callers must inspect its fields rather than test for null.
                if (reader.Read())
                {
                    tblUser.fldId = Convert.ToInt32(reader["fldId"]);
                    tblUser.fldUserName = reader["fldUsername"].ToString();
                }
                reader.Close();
                command.Connection.Close();

                return tblUser;
            }
        }
        //--------------------
        // Hash the password
        //--------------------
        public string HashCode (string pass)
        {
            SHA1 sha1 = SHA1.Create();
            ASCIIEncoding encoding = new ASCIIEncoding();
            // The return value of ComputeHash is unused because sha1.Hash holds the same 20 bytes
            // afterwards. ASCII encoding writes each non-ASCII character as '?'. The 20 bytes
            // encode to 28 Base64 characters.
            sha1.ComputeHash(encoding.GetBytes(pass));
            string hashString = Convert.ToBase64String(sha1.Hash);

            return hashString;
        }
    }
}
