/*
 * Lists received and sent SMS rows, each matched to a customer by phone number. The subquery keeps
 * the lowest customer fldId for each distinct fldPhone. The join accepts a customer whose phone
 * contains the message's fldtlf anywhere, for example fldtlf "555" matches "0555". Messages with
 * no matching customer are dropped by the INNER JOIN. A message can appear more than once when
 * several distinct phone values contain its number.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    /// <summary>
    /// Has no constructor of its own, so it uses Repo's default connection.
    /// </summary>
    public class smsBeskedFactory : Repo<tblSMSBesked>
    {
        public List<tblSMSBeskedReturn> GetNewestReceivedMessages(int amount)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT TOP (@amount) tblSMSBesked.fldId, fldBesked, fldtlf, test.fldId as fldCustomerid, fldName, fldProcessed, fldDate FROM tblSMSBesked INNER JOIN (SELECT MIN(fldId) fldId, fldPhone FROM tblCustomer GROUP BY fldPhone) AS test ON test.fldPhone LIKE '%' + fldtlf + '%' INNER JOIN tblCustomer ON test.fldId = tblCustomer.fldId ORDER BY fldID DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@amount", amount);
                SqlDataReader dr = cmd.ExecuteReader();

                List<tblSMSBeskedReturn> list = new List<tblSMSBeskedReturn>();
                while (dr.Read())
                {
                    tblSMSBeskedReturn sms = new tblSMSBeskedReturn();
                    sms.fldId = Convert.ToInt32(dr["fldId"]);
                    sms.fldBesked = dr["fldBesked"].ToString();
                    sms.fldtlf = dr["fldtlf"].ToString();
                    sms.fldProcessed = Convert.ToBoolean(dr["fldProcessed"]);
                    // This is the lowest customer id among customers sharing that phone value,
                    // taken from the subquery.
                    sms.fldCustomerid = Convert.ToInt32(dr["fldCustomerid"]);
                    sms.fldCustomerName = dr["fldName"].ToString();
                    // ToShortDateString formats the date with the current culture, so the text
                    // varies with the machine's settings.
                    sms.fldDate = Convert.ToDateTime(dr["fldDate"]).ToShortDateString();

                    list.Add(sms);
                }
                dr.Close();
                cmd.Connection.Close();
                return list;
            }
        }
        /// <summary>
        /// Same join and mapping as above, but with no row limit and only rows whose fldprocessed
        /// is 0.
        /// </summary>
        public List<tblSMSBeskedReturn> GetAllUnProcessedMessages()
        {
            using (SqlCommand cmd = new SqlCommand("SELECT tblSMSBesked.fldId, fldBesked, fldtlf, test.fldId as fldCustomerid, fldName, fldProcessed, fldDate FROM tblSMSBesked INNER JOIN " +
                                                                "(SELECT MIN(fldId) fldId, fldPhone FROM tblCustomer GROUP BY fldPhone) AS test ON test.fldPhone LIKE '%' + fldtlf + '%' INNER JOIN tblCustomer ON test.fldId = tblCustomer.fldId WHERE fldprocessed = 0 ORDER BY fldID DESC", CreateConnection()))
            {
                SqlDataReader dr = cmd.ExecuteReader();

                List<tblSMSBeskedReturn> list = new List<tblSMSBeskedReturn>();
                while (dr.Read())
                {
                    tblSMSBeskedReturn sms = new tblSMSBeskedReturn();
                    sms.fldId = Convert.ToInt32(dr["fldId"]);
                    sms.fldBesked = dr["fldBesked"].ToString();
                    sms.fldtlf = dr["fldtlf"].ToString();
                    sms.fldProcessed = Convert.ToBoolean(dr["fldProcessed"]);
                    sms.fldCustomerid = Convert.ToInt32(dr["fldCustomerid"]);
                    sms.fldCustomerName = dr["fldName"].ToString();
                    sms.fldDate = Convert.ToDateTime(dr["fldDate"]).ToShortDateString();

                    list.Add(sms);
                }
                dr.Close();
                cmd.Connection.Close();
                return list;
            }
        }
        /// <summary>
        /// Reads tblSMSBeskedSent, which has no fldProcessed, so that field is neither selected nor
        /// set.
        /// </summary>
        public List<tblSMSBeskedSentReturn> GetNewestSentMessages(int amount)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT TOP (@amount) tblSMSBeskedSent.fldId, fldBesked, fldtlf, test.fldId as fldCustomerid, fldName, fldDate FROM tblSMSBeskedSent INNER JOIN (SELECT MIN(fldId) fldId, fldPhone FROM tblCustomer GROUP BY fldPhone) AS test ON test.fldPhone LIKE '%' + fldtlf + '%' INNER JOIN tblCustomer ON test.fldId = tblCustomer.fldId ORDER BY fldID DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@amount", amount);
                SqlDataReader dr = cmd.ExecuteReader();

                List<tblSMSBeskedSentReturn> list = new List<tblSMSBeskedSentReturn>();
                while (dr.Read())
                {
                    tblSMSBeskedSentReturn sms = new tblSMSBeskedSentReturn();
                    sms.fldId = Convert.ToInt32(dr["fldId"]);
                    sms.fldBesked = dr["fldBesked"].ToString();
                    sms.fldtlf = dr["fldtlf"].ToString();
                    sms.fldCustomerid = Convert.ToInt32(dr["fldCustomerid"]);
                    sms.fldCustomerName = dr["fldName"].ToString();
                    sms.fldDate = Convert.ToDateTime(dr["fldDate"]).ToShortDateString();
                    list.Add(sms);
                }
                dr.Close();
                cmd.Connection.Close();
                return list;
            }
        }
    }
}
