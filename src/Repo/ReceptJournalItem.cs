/*
 * Loads one prescription row for a template id through hand-written SQL on the connection from
 * Repo.
 */
using System;
using System.Data.SqlClient;

namespace Repository
{
    /// <summary>
    /// Has no constructor of its own, so it always uses Repo's default connection.
    /// </summary>
    public class ReceptJournalItem_factory:Repo<TblTemplateRecept>
    {

        /// <summary>
        /// Reads only the first matching row, and the query has no ORDER BY, so with several rows
        /// which one comes back is not fixed. With no match it returns an empty object whose ints
        /// are 0.
        /// </summary>
        public TblTemplateRecept GetTemplateReceptItemByTemplateId(int id)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId,fldRecept,fldDosis,fldVarighed,fldFor, tblTemplateid FROM tblTemplateRecept WHERE tblTemplateId = @id", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader dr = cmd.ExecuteReader();
                TblTemplateRecept list = new TblTemplateRecept();
                if (dr.Read())
                {
                    list.fldId = Convert.ToInt32(dr["fldId"]);
                    list.fldRecept = dr["fldRecept"].ToString();
                    list.fldDosis = dr["fldDosis"].ToString();
                    list.fldVarighed = dr["fldVarighed"].ToString();
                    list.fldFor = dr["fldFor"].ToString();
                    list.tblTemplateid = Convert.ToInt32(dr["tblTemplateid"].ToString());
                }

                dr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

       
    }
}
