/*
 * Checks whether a tblApotek row whose fldApotek exactly equals the given name exists, comparing
 * by equality after trimming surrounding whitespace.
 */
using System;
using System.Data.SqlClient;

namespace Repository
{
    public class apotek_factory : Repo<tblApotek>
    {
        public bool Checkifexists(string apotek)
        {
            string sql = "SELECT fldId FROM tblApotek WHERE fldApotek = @apotek";

            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                // Trim throws NullReferenceException if apotek is null.
                cmd.Parameters.AddWithValue("@apotek", apotek.Trim());
               SqlDataReader reader = cmd.ExecuteReader();
                bool read = reader.Read();

               reader.Close();
               cmd.Connection.Close();
               return read;
            }
        }
    }
}
