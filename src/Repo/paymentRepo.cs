/*
 * Looks up a payment type's id by its text in tblPayment.
 */
using System.Data.SqlClient;

namespace Repository
{
    public class payment_Factory : Repo<tblPayment>
    {
        /// <summary>
        /// Returns the fldId of the first row whose fldPayment equals name, or 0 when none match.
        /// </summary>
        public int GetPaymentByName(string name)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId FROM tblPayment WHERE fldPayment = @name", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@name", name);
                SqlDataReader dr = cmd.ExecuteReader();
                int id = 0;
                if (dr.Read())
                {
                    id = System.Convert.ToInt32(dr["fldId"]);
                }
                dr.Close();
                cmd.Connection.Close();
                return id;
            }
        }
    }
}
