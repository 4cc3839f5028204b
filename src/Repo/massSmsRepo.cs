/*
 * Fetches queued mass SMS rows that are not yet flagged as sent, using Repo's default connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    public class massSmsFactory : Repo<tblMassSms>
    {
        /// <summary>
        /// Returns every row with fldSent = 0, in no fixed order because the query has no ORDER BY.
        /// </summary>
        public List<tblMassSms> GetAllUnsentMessages()
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId, fldPhone, fldMessage, fldCustomerId, fldSent, fldDateTime FROM tblMassSms WHERE fldSent = 0", CreateConnection()))
            {
                SqlDataReader dr = cmd.ExecuteReader();
                List<tblMassSms> list = new List<tblMassSms>();
                while(dr.Read())
                {
                    tblMassSms sms = new tblMassSms();
                    sms.fldId = Convert.ToInt32(dr["fldId"]);
                    sms.fldPhone = dr["fldPhone"].ToString();
                    sms.fldMessage = dr["fldMessage"].ToString();
                    // SqlDataReader retries a failed column lookup without case sensitivity, so
                    // "fldCustomerid" finds fldCustomerId.
                    sms.fldCustomerId = Convert.ToInt32(dr["fldCustomerid"]);
                    sms.fldSent = Convert.ToBoolean(dr["fldSent"]);
                    sms.fldDateTime = Convert.ToDateTime(dr["fldDateTime"]);

                    list.Add(sms);
                }
                dr.Close();
                cmd.Connection.Close();
                return list;
            }
        }
    }
}
