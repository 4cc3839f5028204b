/*
 * Reads appointments from SQL Server by week, month or day, or by the owner's name or phone. It
 * also lists the animals linked to an appointment and the years and months that have appointments.
 * The per-day queries join tblCustomer to add the owner's name, phone and sometimes address, and
 * they exclude rows flagged fldDeleted. GetAppointmentByDateAndNoRownumber lists only appointments
 * whose fldSent is 0, and UpdateSent sets that flag so later calls skip them. Week lookups rely on
 * FirstDateOfWeek, which places a week by the current culture's first weekday and week rule.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;

namespace Repository
{
    public class appointment_Factory : Repo<tblAppointments>
    {
        /// <summary>
        /// Returns each distinct date in the given week that has at least one appointment, in
        /// ascending order. The range runs from startDate to startDate plus 6 days, both ends
        /// included.
        /// </summary>
        public List<DateTime> GetAppointmentByWeek(int week, int year)
        {
            // GROUP BY collapses several appointments on the same fldDate into one returned value.
            string sql = "SELECT fldDate FROM tblAppointments WHERE fldDate >= @startDate AND fldDate <= @endDate GROUP BY fldDate ORDER BY fldDate";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                DateTime startDate = FirstDateOfWeek(year, week, CultureInfo.CurrentCulture);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", startDate.AddDays(6));
              // The reader is read to the end before the connection is closed, because disposing
              // the command does not close it.
              SqlDataReader reader = cmd.ExecuteReader();
               List<DateTime> ret = new List<DateTime>();
               while (reader.Read())
               {
                   ret.Add(Convert.ToDateTime(reader["fldDate"]));
                }

               reader.Close();
               cmd.Connection.Close();
               return ret;
            }
        }

        /// <summary>
        /// Returns the first day of week weekOfYear in year, following the culture's FirstDayOfWeek
        /// and CalendarWeekRule.
        /// </summary>
        private DateTime FirstDateOfWeek(int year, int weekOfYear, System.Globalization.CultureInfo ci)
        {
            DateTime jan1 = new DateTime(year, 1, 1);
            // DayOfWeek counts Sunday as 0. With Monday as the first day and 1 January on a
            // Thursday, the offset is 1 - 4 = -3, which steps back to 29 December. With 1 January
            // on a Sunday, the offset is +1, which gives 2 January.
            int daysOffset = (int)ci.DateTimeFormat.FirstDayOfWeek - (int)jan1.DayOfWeek;
            DateTime firstMonday = jan1.AddDays(daysOffset);
            int firstWeek = ci.Calendar.GetWeekOfYear(jan1, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
            // If 1 January lies in week 1, or in last year's final week with the start at most
            // three days back, the computed start already begins week 1, so one week is taken off
            // before weeks are added. For example, with a Saturday 1 January, Monday first and
            // FirstFourDayWeek, the offset is -5 and there is no decrement, so week 1 starts on 27
            // December + 7, which is 3 January.
            if ((firstWeek <= 1 || firstWeek >= 52) && daysOffset >= -3)
            {
                weekOfYear -= 1;
            }
            return firstMonday.AddDays(weekOfYear * 7);
        }

        /// <summary>
        /// Returns all of a month's appointments, cancelled ones included, ordered by date, then
        /// row number, then time. There is no customer join and no fldDeleted filter, so the owner
        /// fields are not filled.
        /// </summary>
        public List<tblAppointments> GetAppointmentByMonth(int month, int year)
        {
            string sql = "SELECT fldId, fldDate, fldText, fldTime, fldRowNumber, fldCancelled FROM tblAppointments WHERE MONTH(fldDate) = @month AND YEAR(fldDate) = @year ORDER BY fldDate, fldRowNumber ASC, fldTime";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@month", month);
                cmd.Parameters.AddWithValue("@year", year);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAppointments> ret = new List<tblAppointments>();
                while (reader.Read())
                {
                    tblAppointments tim = new tblAppointments();
                    tim.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tim.fldText = reader["fldText"].ToString();
                    tim.fldId = Convert.ToInt32(reader["fldId"]);
                    TimeSpan timeSp;
                    // TryParse leaves timeSp at TimeSpan.Zero when fldTime is NULL or cannot be
                    // parsed. The per-day methods below use TimeSpan.Parse instead and throw in
                    // that case.
                    TimeSpan.TryParse(reader["fldTime"].ToString(), out timeSp);
                    tim.fldTime = timeSp;
                    tim.fldRowNumber = Convert.ToInt32(reader["fldRowNumber"]);
                    tim.fldCancelled = Convert.ToBoolean(reader["fldCancelled"]);

                    ret.Add(tim);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }

        public List<tblAppointmentReturn> GetAppointmentByDate(DateTime date)
        {
            string sql = "SELECT tblAppointments.fldId, fldDate, fldText, fldTime, fldRowNumber, tblCustomerfldId, fldCancelled, fldName, fldPhone FROM tblAppointments INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE fldDeleted = 0 AND fldDate = @date ORDER BY fldDate, fldRowNumber ASC, fldTime ASC";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@date", date);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAppointmentReturn> ret = new List<tblAppointmentReturn>();
                while (reader.Read())
                {
                    tblAppointmentReturn tim = new tblAppointmentReturn();
                    tim.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tim.fldText = reader["fldText"].ToString();
                    tim.fldId = Convert.ToInt32(reader["fldId"]);
                    // TimeSpan.Parse throws FormatException when fldTime is NULL, because DBNull
                    // becomes an empty string.
                    tim.fldTime = TimeSpan.Parse(reader["fldTime"].ToString());
                    tim.fldRowNumber = Convert.ToInt32(reader["fldRowNumber"]);
                    tim.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    tim.fldCancelled = Convert.ToBoolean(reader["fldCancelled"]);
                    tim.fldName = reader["fldName"].ToString();
                    tim.fldPhone = reader["fldPhone"].ToString();

                    ret.Add(tim);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }

        /// <summary>
        /// Returns the day's appointments that have no row number (fldRowNumber 0) and have not
        /// been marked sent. Once UpdateSent(id) sets fldSent to 1, that appointment drops out of
        /// this list.
        /// </summary>
        public List<tblAppointmentReturn> GetAppointmentByDateAndNoRownumber(DateTime date)
        {
            string sql = "SELECT tblAppointments.fldId, fldDate, fldText, fldTime, fldRowNumber, tblCustomerfldId, fldCancelled, fldName, fldPhone FROM tblAppointments INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE fldDeleted = 0 AND fldDate = @date AND fldRowNumber = 0 AND fldSent = 0 ORDER BY fldDate, fldRowNumber ASC, fldTime ASC";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@date", date);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAppointmentReturn> ret = new List<tblAppointmentReturn>();
                while (reader.Read())
                {
                    tblAppointmentReturn tim = new tblAppointmentReturn();
                    tim.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tim.fldText = reader["fldText"].ToString();
                    tim.fldId = Convert.ToInt32(reader["fldId"]);
                    tim.fldTime = TimeSpan.Parse(reader["fldTime"].ToString());
                    tim.fldRowNumber = Convert.ToInt32(reader["fldRowNumber"]);
                    tim.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    tim.fldCancelled = Convert.ToBoolean(reader["fldCancelled"]);
                    tim.fldName = reader["fldName"].ToString();
                    tim.fldPhone = reader["fldPhone"].ToString();

                    ret.Add(tim);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }

        /// <summary>
        /// Returns each year that has at least one appointment, in ascending order, as its decimal
        /// text.
        /// </summary>
        public List<String> GetYears()
        {
            string sql = "SELECT YEAR(fldDate) as year FROM tblAppointments GROUP BY YEAR(fldDate) ORDER BY YEAR(fldDate)";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                SqlDataReader reader = cmd.ExecuteReader();
                List<String> ret = new List<String>();
                while (reader.Read())
                {
                    ret.Add(reader["year"].ToString());
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }

        /// <summary>
        /// Marks one appointment as sent. An id that matches no row changes nothing and raises no
        /// error.
        /// </summary>
        public void UpdateSent(int id)
        {
            string sql = "UPDATE tblAppointments SET fldSent = 1 WHERE fldid = @id";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns the month numbers 1 to 12 that have appointments in year. They are ordered
        /// numerically because SQL sorts the integers before ToString turns them into text.
        /// </summary>
        public List<String> GetMonths(int year)
        {
            string sql = "SELECT MONTH(fldDate) as month FROM tblAppointments WHERE YEAR(fldDate) = @year GROUP BY MONTH(fldDate) ORDER BY MONTH(fldDate)";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@year", year);
                SqlDataReader reader = cmd.ExecuteReader();
                List<String> ret = new List<String>();
                while (reader.Read())
                {
                    ret.Add(reader["month"].ToString());
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }

        /// <summary>
        /// Returns the day's appointments that are not done, with the owner's address added. type
        /// chooses which rows come back and in what order.
        /// </summary>
        public List<tblAppointmentReturn> GetAppointmentByDate(DateTime date, int type)
        {
            string sql = "SELECT tblAppointments.fldId, fldDate, fldText, fldTime, fldRowNumber, tblCustomerfldId, fldCancelled, fldName, fldPhone, fldAddress FROM tblAppointments INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE fldDeleted = 0 AND fldDate = @date AND fldDone = 0 ORDER BY fldDate, fldRowNumber ASC, fldTime ASC";

            // Type 2 keeps only numbered appointments (fldRowNumber > 0) ordered by row number.
            // Type 1 keeps only unnumbered ones, ordered by time. Any other value returns both
            // kinds, ordered by row number and then time.
            if (type == 2)
            {
                sql = "SELECT tblAppointments.fldId, fldDate, fldText, fldTime, fldRowNumber, tblCustomerfldId, fldCancelled, fldName, fldPhone, fldAddress FROM tblAppointments INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE fldDeleted = 0 AND fldDate = @date AND fldRowNumber > 0 AND fldDone = 0 ORDER BY fldRowNumber ASC";
            }
            else if (type == 1)
            {
                sql = "SELECT tblAppointments.fldId, fldDate, fldText, fldTime, fldRowNumber, tblCustomerfldId, fldCancelled, fldName, fldPhone, fldAddress FROM tblAppointments INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE fldDeleted = 0 AND fldDate = @date AND fldRowNumber = 0 AND fldDone = 0 ORDER BY fldTime ASC";
            }
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@date", date);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAppointmentReturn> ret = new List<tblAppointmentReturn>();
                while (reader.Read())
                {
                    tblAppointmentReturn tim = new tblAppointmentReturn();
                    tim.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tim.fldText = reader["fldText"].ToString();
                    tim.fldId = Convert.ToInt32(reader["fldId"]);
                    tim.fldTime = TimeSpan.Parse(reader["fldTime"].ToString());
                    tim.fldRowNumber = Convert.ToInt32(reader["fldRowNumber"]);
                    tim.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    tim.fldCancelled = Convert.ToBoolean(reader["fldCancelled"]);
                    tim.fldName = reader["fldName"].ToString();
                    tim.fldPhone = reader["fldPhone"].ToString();
                    tim.fldAddress = reader["fldAddress"].ToString();

                    ret.Add(tim);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }

        /// <summary>
        /// Finds appointments whose customer's phone or name contains search.
        /// customer_factory.SearchCustomers is asked first, and if it finds no customers the method
        /// returns null, not an empty list.
        /// </summary>
        public List<tblAppointmentReturn> GetAppointmentByNameorPhone(String search)
        {
            customer_factory customerFactory = new customer_factory();
            List<tblCustomerReturn> customers = customerFactory.SearchCustomers(search, 0, false);
            List<tblAppointmentReturn> returns = new List<tblAppointmentReturn>();
            // Ids collects the matched customer ids as a comma-separated list, such as "4, 9, 12",
            // and it only decides whether the appointment query below runs.
            string Ids = "";
            foreach (tblCustomerReturn customer in customers)
            {
                if(Ids != "")
                {
                    Ids = Ids + ", ";
                }
                Ids = Ids + customer.fldId;
            }

            if (Ids != "")
            {

                // Unlike the per-day queries, this one has no fldDeleted filter and does not
                // select tblCustomerfldId, so that property keeps its default.
                string sql = "SELECT tblAppointments.fldId, fldDate, fldText, fldTime, fldRowNumber, fldCancelled, fldName, fldPhone FROM tblAppointments INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE fldPhone LIKE @search OR fldName LIKE @search ORDER BY fldDate, fldRowNumber ASC, fldTime ASC";
                using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
                {
                    cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        tblAppointmentReturn tim = new tblAppointmentReturn();
                        tim.fldDate = Convert.ToDateTime(reader["fldDate"]);
                        tim.fldText = reader["fldText"].ToString();
                        tim.fldId = Convert.ToInt32(reader["fldId"]);
                        tim.fldTime = TimeSpan.Parse(reader["fldTime"].ToString());
                        tim.fldRowNumber = Convert.ToInt32(reader["fldRowNumber"]);
                        tim.fldCancelled = Convert.ToBoolean(reader["fldCancelled"]);
                        tim.fldName = reader["fldName"].ToString();
                        tim.fldPhone = reader["fldPhone"].ToString();

                        returns.Add(tim);
                    }

                    reader.Close();
                    cmd.Connection.Close();
                    return returns;
                }
            }

            return null;

        }

        /// <summary>
        /// Returns the animals linked to an appointment through tblAppointments_AnimalReferences,
        /// without filtering deleted animals. fldReferenceId carries the link row's own id, which
        /// is separate from the animal's fldId. fldAnimalId is not selected and stays unset.
        /// </summary>
        public List<tblAnimalReturn> GetAnimalsByApointmentId(int id)
        {
            string sql = "SELECT tblAnimal.fldId, fldName, fldRace, fldType, fldBirthDate, fldEkstra, tblCustomerfldId, tblAppointments_AnimalReferences.fldId as fldReferenceId FROM tblAppointments_AnimalReferences INNER JOIN tblAnimal ON tblAnimalfldId = tblAnimal.fldId WHERE tblAppointmentsfldId = @id";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAnimalReturn> ret = new List<tblAnimalReturn>();
                while (reader.Read())
                {
                    tblAnimalReturn animal = new tblAnimalReturn();
                    animal.fldId = Convert.ToInt32(reader["fldId"]);
                    animal.fldName = reader["fldName"].ToString();
                    animal.fldRace = reader["fldRace"].ToString();
                    animal.fldType = reader["fldType"].ToString();
                    animal.fldEkstra = reader["fldEkstra"].ToString();
                    animal.fldBirthDate = reader["fldBirthDate"].ToString();
                    animal.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    animal.fldReferenceId = Convert.ToInt32(reader["fldReferenceId"]);
                    ret.Add(animal);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }
    }
}
