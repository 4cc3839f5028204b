/*
 * Reads vaccination rows joined to their customers for a given month or day, turns them into
 * tblVaccinationReturn objects for display, and flags single vaccinations as sent. Each method
 * builds its own command on a connection from CreateConnection, reads everything, then closes the
 * reader and connection before returning. Date filtering uses SQL DAY, MONTH and YEAR, so the time
 * of day in both the argument and the stored value is ignored. The two status queries narrow the
 * same day first to distinct phone numbers and then to vaccination ids for one phone, and
 * UpdateSent takes such an id.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows;

namespace Repository
{
    public class Vaccination_Factory : Repo<tblVaccination>
    {
        /// <summary>
        /// Returns every vaccination in date's calendar month and year, earliest first, with the
        /// customer's phone attached through the join; a vaccination whose customer row is missing
        /// is left out by the inner join.
        /// </summary>
        public List<tblVaccinationReturn> GetVaccinationsByMonth(DateTime date)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT tblVaccination.fldId, fldDate, tblCustomerfldId, fldPhone, fldSent " +
                                                   "FROM tblVaccination INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldid " +
                                                   "WHERE MONTH(fldDate) = @month AND YEAR(fldDate) = @year ORDER BY fldDate", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@month", date.Month);
                cmd.Parameters.AddWithValue("@year", date.Year);

                // ExecuteReader needs an open connection, so this relies on CreateConnection
                // handing one back already opened.
                var Reader = cmd.ExecuteReader();

                var vaccinationer = new List<tblVaccinationReturn>();

                while (Reader.Read())
                {
                    var vaccination = new tblVaccinationReturn();
                    vaccination.fldDate = Convert.ToDateTime(Reader["fldDate"]);
                    vaccination.tblCustomerfldId = Convert.ToInt32(Reader["tblCustomerfldId"]);
                    vaccination.fldId = Convert.ToInt32(Reader["fldId"]);

                    // fldSent becomes display text, not a bool: a true column gives "Sendt", false
                    // gives "Ikke Sendt".
                    string sent = "Sendt";

                     if (!Convert.ToBoolean(Reader["fldSent"]))
                     {
                         sent = "Ikke Sendt";

                     }
                     var send = Convert.ToBoolean(Reader["fldSent"]);

                        // Only the date parts are compared: with today on the 10th, an unsent
                        // vaccination on the 8th or 10th is Visible, one on the 12th is Hidden,
                        // and any sent one is Hidden.
                        if (DateTime.Now.Date >= vaccination.fldDate.Date && !send)
                        {
                            vaccination.fldSentBool = Visibility.Visible;
                        }
                    else
                        {
                            vaccination.fldSentBool = Visibility.Hidden;
                        }

                    vaccination.fldSent = sent;

                    vaccination.fldPhone = Reader["fldPhone"].ToString();

                    vaccinationer.Add(vaccination);
                }

                Reader.Close();
                // Disposing the command at the end of the using block does not close its
                // connection, so it is closed explicitly.
                cmd.Connection.Close();

                return vaccinationer;
            }
        }

        /// <summary>
        /// Same mapping as GetVaccinationsByMonth restricted to a single day, except fldSentBool is
        /// never set and so keeps Visibility's default, Visible.
        /// </summary>
        public List<tblVaccinationReturn> GetVaccinationsByDate(DateTime date)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT tblVaccination.fldId, fldDate, fldPhone, fldSent, tblCustomerfldId " +
                                                  "FROM tblVaccination INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldid " +
                                                  "WHERE DAY(fldDate) = @day AND MONTH(fldDate) = @month AND YEAR(fldDate) = @year ORDER BY fldDate", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@month", date.Month);
                cmd.Parameters.AddWithValue("@year", date.Year);
                cmd.Parameters.AddWithValue("@day", date.Day);

                var Reader = cmd.ExecuteReader();

                var vaccinationer = new List<tblVaccinationReturn>();

                while (Reader.Read())
                {
                    var vaccination = new tblVaccinationReturn();
                    vaccination.fldDate = Convert.ToDateTime(Reader["fldDate"]);
                    vaccination.fldId = Convert.ToInt32(Reader["fldId"]);

                    string sent = "Sendt";

                    if (!Convert.ToBoolean(Reader["fldSent"]))
                    {
                        sent = "Ikke Sendt";

                    }

                    vaccination.fldSent = sent;

                    vaccination.fldPhone = Reader["fldPhone"].ToString();
                    vaccination.tblCustomerfldId = Convert.ToInt32(Reader["tblCustomerfldId"]);

                    vaccinationer.Add(vaccination);
                }

                Reader.Close();
                cmd.Connection.Close();

                return vaccinationer;
            }
        }

        /// <summary>
        /// Returns one entry per distinct phone among that day's vaccinations whose fldSent equals
        /// status, with only fldPhone filled; for example three vaccinations on the day, two for
        /// the same phone, give two entries.
        /// </summary>
        public List<tblVaccinationReturn> GetVaccinationsByDateAndStatus(DateTime date, bool status)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldPhone FROM tblVaccination INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldid " +
                                                  "WHERE DAY(fldDate) = @day AND MONTH(fldDate) = @month AND YEAR(fldDate) = @year AND fldSent = @status GROUP BY fldPhone", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@month", date.Month);
                cmd.Parameters.AddWithValue("@year", date.Year);
                cmd.Parameters.AddWithValue("@day", date.Day);
                cmd.Parameters.AddWithValue("@status", status);

                var Reader = cmd.ExecuteReader();

                var vaccinationer = new List<tblVaccinationReturn>();

                while (Reader.Read())
                {
                    var vaccination = new tblVaccinationReturn();
                    vaccination.fldPhone = Reader["fldPhone"].ToString();

                    vaccinationer.Add(vaccination);
                }

                Reader.Close();
                cmd.Connection.Close();

                return vaccinationer;
            }
        }

        /// <summary>
        /// Returns ids of that day's vaccinations with the given fldSent status whose phone
        /// contains tlf anywhere; only fldId is filled.
        /// </summary>
        public List<tblVaccinationReturn> GetVaccinationsByDateStatusAndPhone(DateTime date, bool status, string tlf)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT tblVaccination.fldId FROM tblVaccination INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldid " +
                                                  "WHERE DAY(fldDate) = @day AND MONTH(fldDate) = @month AND YEAR(fldDate) = @year AND fldSent = @status AND fldPhone LIKE @phone", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@month", date.Month);
                cmd.Parameters.AddWithValue("@year", date.Year);
                cmd.Parameters.AddWithValue("@day", date.Day);
                cmd.Parameters.AddWithValue("@status", status);
                // Wrapping in % makes this a substring match, so an empty tlf matches every
                // non-null phone, and % or _ inside tlf act as wildcards.
                cmd.Parameters.AddWithValue("@phone", "%" + tlf + "%");

                var Reader = cmd.ExecuteReader();

                var vaccinationer = new List<tblVaccinationReturn>();

                while (Reader.Read())
                {
                    var vaccination = new tblVaccinationReturn();
                    vaccination.fldId = Convert.ToInt32(Reader["fldId"]);
                    vaccinationer.Add(vaccination);
                }

                Reader.Close();
                cmd.Connection.Close();

                return vaccinationer;
            }
        }

        /// <summary>
        /// Sets fldSent to true for one vaccination; calling it again on the same id changes
        /// nothing further, and an unknown id updates no rows without error.
        /// </summary>
        public void UpdateSent(int id)
        {
            using (SqlCommand cmd = new SqlCommand("UPDATE tblVaccination SET fldSent = 1 WHERE fldid = @id", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }
    }
}
