/*
 * Reads payment rows from tblBetaling and returns them either as lists or as single objects,
 * looking them up by invoice id, by payment id or by payment date. Each method opens its own
 * connection through CreateConnection and binds its inputs as SQL parameters. It then maps reader
 * columns onto tblBetaling, tblBetalingReturn or tblFakturaReturn objects and closes the reader
 * and the connection before returning. Payment-method names come from tblPayment. Methods that
 * look for a single row return a freshly constructed object, or an empty string, when nothing
 * matches, so callers must check the fields to detect a miss.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    public class Betaling_factory : Repo<tblBetaling>
    {
        /// <summary>
        /// Returns every payment for one invoice. fldPayment in the result is the payment-method
        /// name taken from tblPayment, not its id.
        /// </summary>
        public List<tblBetalingReturn> GetBetalingerByFakturaId(int id)
        {
            // The LEFT JOIN keeps payments whose fldPayment has no tblPayment row; for those rows
            // the name column is DBNull.
            using (SqlCommand cmd = new SqlCommand("SELECT tblBetaling.fldId, fldBeloeb, tblFakturaid, tblPayment.fldPayment, fldDate " +
                "FROM tblBetaling " +
                "LEFT JOIN tblPayment ON tblPayment.fldId = tblBetaling.fldPayment " +
                "WHERE tblFakturaid = @id", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                // ExecuteReader needs an open connection, so the connection from CreateConnection
                // must already be open.
                SqlDataReader sdr = cmd.ExecuteReader();
                List<tblBetalingReturn> list = new List<tblBetalingReturn>();
                while(sdr.Read())
                {
                    tblBetalingReturn obj = new tblBetalingReturn();
                    obj.fldId = Convert.ToInt32(sdr["fldId"]);
                    obj.fldBeloeb = Convert.ToDecimal(sdr["fldBeloeb"]);
                    // DBNull.ToString() yields an empty string, so an unmatched payment method
                    // becomes "" rather than throwing.
                    obj.fldPayment = sdr["fldPayment"].ToString();
                    obj.fldDate = Convert.ToDateTime(sdr["fldDate"]);
                    obj.tblFakturaid = Convert.ToInt32(sdr["tblFakturaid"]);
                    list.Add(obj);
                }
                // The reader is closed before the connection; the using block disposes only the
                // command, so both closes are needed here.
                sdr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

        public tblBetaling GetHighestDateForFakturaId(int id)
        {
            // An aggregate with no GROUP BY still returns one row with a NULL value when no
            // payments match. The HAVING clause removes that row, so Read() returns false instead
            // of Convert.ToDateTime failing on DBNull.
            using (SqlCommand cmd = new SqlCommand("SELECT MAX(fldDate) AS MAXDATE FROM tblBetaling WHERE tblFakturaid = @id HAVING MAX(fldDate) is not null", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader sdr = cmd.ExecuteReader();
                tblBetaling objMain = new tblBetaling();
                if(sdr.Read())
                {
                    // fldId is set to 1 only when a date was found, so callers can use it to tell
                    // a hit from the untouched object.
                    objMain.fldId = 1;
                    objMain.fldDate = Convert.ToDateTime(sdr["MAXDATE"]);
                }
                sdr.Close();
                cmd.Connection.Close();
                return objMain;
            }
        }

        public tblBetaling GetNewestForFakturaId(int id)
        {
            // Picks the payment with the highest id for the invoice. Unlike
            // GetBetalingerByFakturaId, it selects tblBetaling.fldPayment, the numeric id, which
            // is why it is read with ToInt32.
            using (SqlCommand cmd = new SqlCommand("SELECT TOP 1 tblBetaling.fldId, fldBeloeb, tblFakturaid, tblBetaling.fldPayment, fldDate FROM tblBetaling INNER JOIN tblPayment ON tblPayment.fldId = tblBetaling.fldPayment WHERE tblFakturaid = @id ORDER BY fldId DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader sdr = cmd.ExecuteReader();
                tblBetaling objMain = new tblBetaling();
                // With no matching row, the new tblBetaling is returned with none of its fields
                // set from the database.
                if(sdr.Read())
                {
                    objMain.fldId = Convert.ToInt32(sdr["fldId"]);
                    objMain.fldBeloeb = Convert.ToDecimal(sdr["fldBeloeb"]);
                    objMain.fldPayment = Convert.ToInt32(sdr["fldPayment"]);
                    objMain.fldDate = Convert.ToDateTime(sdr["fldDate"]);
                    objMain.tblFakturaid = Convert.ToInt32(sdr["tblFakturaid"]);
                }
                sdr.Close();
                cmd.Connection.Close();
                return objMain;
            }
        }

        public List<tblFakturaReturn> GetBetalingByFakturaDate(DateTime date)
        {
            // Matches payments whose fldDate equals the given value exactly. The rows are combined
            // with invoice and customer data and ordered by payment id.
            using (SqlCommand cmd = new SqlCommand("SELECT tblBetaling.fldId, fldFile, fldBeloeb, fldRestBeloeb, tblBetaling.fldDate, fldPrice, tblCustomerfldId, tblPayment.fldPayment, fldName, fldFakturaNr, fldPhone, fldChecked, tblFakturaid, fldRestBetaling  " +
                "FROM tblBetaling " +
                "INNER JOIN tblPayment ON tblPayment.fldId = tblBetaling.fldPayment " +
                "INNER JOIN tblFaktura ON tblFakturaId = tblfaktura.fldid " +
                "LEFT JOIN tblCustomer ON tblCustomerfldId = tblcustomer.fldId " +
                "WHERE tblBetaling.fldDate = @date " +
                "ORDER BY tblBetaling.fldID ASC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@date", date);
                SqlDataReader sdr = cmd.ExecuteReader();
                List<tblFakturaReturn> list = new List<tblFakturaReturn>();
                while(sdr.Read())
                {
                    tblFakturaReturn obj = new tblFakturaReturn();
                    obj.fldFile = sdr["fldFile"].ToString();
                    // The date is turned into a culture-dependent short date string for display.
                    obj.fldDate = Convert.ToDateTime(sdr["fldDate"].ToString()).ToShortDateString();
                    obj.fldPrice = Convert.ToDecimal(sdr["fldPrice"]);
                    obj.fldRestBetaling = Convert.ToDecimal(sdr["fldRestBeloeb"]);
                    obj.fldIndbetalt = Convert.ToDecimal(sdr["fldBeloeb"]);
                    obj.fldId = Convert.ToInt32(sdr["fldId"]);
                    obj.tblCustomerfldId = Convert.ToInt32(sdr["tblCustomerfldId"]);
                    // Zero-pads the invoice number to five digits, e.g. 42 becomes "F 00042".
                    obj.fldFakturanr = ("F " + string.Format("{0:00000}", sdr["fldFakturaNr"]));
                    obj.fldChecked = Convert.ToBoolean(sdr["fldChecked"]);
                    obj.fldName = sdr["fldName"].ToString();
                    // Customer columns come through a LEFT JOIN; an empty name, including DBNull
                    // turned into "", is shown as "Simpel faktura".
                    if (obj.fldName == "")
                    {
                        obj.fldName = "Simpel faktura";
                    }
                    obj.fldPayment = sdr["fldPayment"].ToString();
                    if (obj.fldPayment == "")
                    {
                        obj.fldPayment = "N/A";
                    }
                    obj.fldPhone = sdr["fldPhone"].ToString();
                    if (obj.fldPhone == "")
                    {
                        obj.fldPhone = "N/A";
                    }
                    list.Add(obj);
                }

                sdr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

        /// <summary>
        /// Returns the payment-method name for one payment id.
        /// </summary>
        public string GetPaymentByBetalingsId(int id)
        {

            using (SqlCommand cmd = new SqlCommand("SELECT tblPayment.fldPayment From tblBetaling INNER JOIN tblPayment ON tblBetaling.fldPayment = tblPayment.fldId WHERE tblBetaling.fldid = @id", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader sdr = cmd.ExecuteReader();
                // Stays "" when the id is unknown or has no matching tblPayment row.
                string returnstring = "";
                if(sdr.Read())
                {
                    returnstring = sdr["fldPayment"].ToString();
                }
                sdr.Close();
                cmd.Connection.Close();
                return returnstring;
            }
        }
    }
}
