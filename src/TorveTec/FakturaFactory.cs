/*
 * Reads invoice rows from tblFaktura for lists, searches, date filters, paging and counts, and
 * computes the next invoice number. Each count method shares its WHERE clause with a paged method:
 * GetCount with GetAllFakturasWithPaging, GetSearchCount with SearchFakturaWithPaging, and
 * GetDateCount with SearchFakturaByDateWithPaging. A caller can therefore divide a count by the
 * page size to get a page total. Paged queries number rows by fldId descending, while most unpaged
 * lists sort by fldFakturanr descending. Every method gets its own connection through
 * CreateConnection, maps rows onto new tblFaktura objects, and closes the reader and then the
 * connection. Methods select different columns, so properties that are not selected stay at their
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Repository
{
    //----------------------------------------
    // Faktura repo class specific methods
    //----------------------------------------
    public class FakturaFactory : Repo <tblFaktura>
    {
        //----------------------
        // Get the new FakturaID
        //----------------------
        public int GetNewFakturaId()
        {
            // Only the first row is read, because the descending sort puts the highest existing
            // invoice number there.
            string sqlQuery = "SELECT fldFakturanr FROM tblFaktura ORDER BY fldFakturanr DESC";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                SqlDataReader reader = command.ExecuteReader();

                // An empty table leaves newId at 1. Otherwise the result is the highest number
                // plus one, so 1041 becomes 1042.
                int newId = 1;
                if (reader.Read())
                {
                    newId = Convert.ToInt32(reader["fldFakturanr"]) + 1;
                }
                reader.Close();
                command.Connection.Close();

                return newId;
            }
        }
        
        //---------------------------------
        // Get all the N newest faktura's
        //---------------------------------
        public List<tblFaktura> GetNewestFakturas(int count)
        {
            // TOP takes the count as a typed parameter inside parentheses, and rows come highest
            // invoice number first. A count of 5 returns the five highest-numbered invoices, and 0
            // returns an empty list.
            string sqlQuery = "SELECT TOP (@count) fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice, " +
                "fldName, fldPhone, fldPayment FROM tblFaktura ORDER BY fldFakturanr DESC";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@count", count);

                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> faktura = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura tblFaktura = new tblFaktura();
                    tblFaktura.fldId = Convert.ToInt32(reader["fldId"]);
                    // fldDate, fldFakturaNr and fldPayment go through Convert, so a NULL in any of
                    // them throws. A NULL in a string column becomes an empty string instead.
                    tblFaktura.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tblFaktura.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    tblFaktura.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                    tblFaktura.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblFaktura.fldFaktura = reader["fldFaktura"].ToString();
                    // The price is kept as whatever text ToString gives for the stored value, not
                    // as a number.
                    tblFaktura.fldPrice = reader["fldPrice"].ToString();
                    tblFaktura.fldName = reader["fldName"].ToString();
                    tblFaktura.fldPhone = reader["fldPhone"].ToString();
                    tblFaktura.fldPayment = Convert.ToInt32(reader["fldPayment"]);
                    faktura.Add(tblFaktura);
                }
                reader.Close();
                command.Connection.Close();
                return faktura;
            }
        }

        //-----------------------
        // Get the count of all fakturas
        //-----------------------
        public int GetCount()
        {
            int count = 0;
            // COUNT yields one row even for an empty table, so Read succeeds and the value is
            // returned inside the if. The 0 returned below covers only a result that has no row.
            string sqlQuery = "SELECT COUNT(fldId) AS count FROM tblFaktura";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // The value is looked up through the alias count given in the query.
                    count = Convert.ToInt32(reader["count"]);
                    reader.Close();
                    command.Connection.Close();
                    return count;
                }
                reader.Close();
                command.Connection.Close();
            }
            return count;
        }

        //-----------------------
        // Get the count of the search
        //-----------------------
        public int GetSearchCount(string search)
        {
            int count = 0;
            // The %text% pattern is matched against both the name and fldFakturaNr, so searching
            // 12 finds invoice numbers 12, 120 or 312 as well as names containing 12.
            // SearchFaktura and SearchFakturaWithPaging use this same condition.
            string sqlQuery = "SELECT COUNT(fldId) AS count FROM tblFaktura WHERE fldName LIKE @search OR fldFakturaNr LIKE @search";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@search", '%' + search + '%');
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    count = Convert.ToInt32(reader["count"]);
                    reader.Close();
                    command.Connection.Close();
                    return count;
                }
                reader.Close();
                command.Connection.Close();
            }
            return count;
        }

        //-----------------------
        // Get the count for a date
        //-----------------------
        public int GetDateCount(DateTime date)
        {
            int count = 0;
            // Equality matches only rows whose stored fldDate equals the passed DateTime,
            // including its time of day. SearchFakturaByDate and its paged form use the same test,
            // so their lengths agree with this count.
            string sqlQuery = "SELECT COUNT(fldId) AS count FROM tblFaktura WHERE fldDate = @date";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@date", date);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    count = Convert.ToInt32(reader["count"]);
                    reader.Close();
                    command.Connection.Close();
                    return count;
                }
                reader.Close();
                command.Connection.Close();
            }
            return count;
        }

        //=======================
        // Get all the fakturas with paging
        //=======================
        public List<tblFaktura> GetAllFakturasWithPaging(int page, int PageSize)
        {
            int start = 1;
            int slut = PageSize;

            // This uses the same page-to-range mapping as the other paged methods. Page 1 with
            // PageSize 20 gives 0..20, which returns rows 1 to 20, and page 3 gives 41..60. Page 0
            // or below returns no rows.
            if (page <= 1)
            {
                start = ((page * PageSize) - PageSize);
                slut = (page * PageSize);
            }
            else
            {
                start = ((page * PageSize) - PageSize) + 1;
                slut = (page * PageSize);
            }

            string orderBy;
            orderBy = "fldId DESC";
             
            string sqlQuery = "SELECT * FROM (select row_number() over(";
            sqlQuery += "ORDER BY " + orderBy;
            // All invoices are numbered newest fldId first in the inner query, and the outer query
            // keeps the inclusive BETWEEN range. SQL Server requires the alias T on the derived
            // table.
            sqlQuery += ") as row_number, fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice, " +
                "fldName, fldPhone, fldPayment from tblFaktura) T where row_number BETWEEN " + start + " AND " + slut;
           
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                // The query has no filter, so no parameters are added.
                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> faktura = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura tblFaktura = new tblFaktura();
                    tblFaktura.fldId = Convert.ToInt32(reader["fldId"]);
                    tblFaktura.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tblFaktura.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    tblFaktura.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                    tblFaktura.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblFaktura.fldFaktura = reader["fldFaktura"].ToString();
                    tblFaktura.fldPrice = reader["fldPrice"].ToString();
                    tblFaktura.fldName = reader["fldName"].ToString();
                    tblFaktura.fldPhone = reader["fldPhone"].ToString();
                    tblFaktura.fldPayment = Convert.ToInt32(reader["fldPayment"]);
                    faktura.Add(tblFaktura);
                }
                reader.Close();
                command.Connection.Close();
                return faktura;
            }
        }

        //----------------------------------
        // Get all the fakturas by customer
        //----------------------------------
        public List<tblFaktura> GetFakturaByCustomerId(int id)
        {
            // Only seven columns are selected, so name, phone, payment and customer id keep their
            // defaults on the returned objects.
            string sqlQuery = "SELECT fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice FROM tblFaktura " +
                "WHERE tblCustomerid = @id ORDER BY fldFakturanr DESC";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@id", id);

                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> tblFaktura = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura tblFaktura1 = new tblFaktura();
                    tblFaktura1.fldId = Convert.ToInt32(reader["fldId"]);
                    tblFaktura1.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tblFaktura1.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    tblFaktura1.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                    tblFaktura1.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblFaktura1.fldFaktura = reader["fldFaktura"].ToString();
                    tblFaktura1.fldPrice = reader["fldPrice"].ToString();
                    tblFaktura.Add(tblFaktura1);
                }
                reader.Close();
                command.Connection.Close();
                return tblFaktura;
            }
        }

        //------------------------------
        // Get all the fakturas with paid == 0
        //------------------------------
        public List<tblFaktura> GetUnpaidFaktura()
        {
            // Unpaid means fldPayment equals 0. fldPayment itself is not selected, so each
            // returned object keeps the default tblFaktura gives that property.
            string sqlQuery = "SELECT fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice, " +
                "tblCustomerId, fldName, fldPhone FROM tblFaktura WHERE fldPayment = 0 ORDER BY fldFakturanr DESC";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> tblFaktura = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura tblFaktura1 = new tblFaktura();
                    tblFaktura1.fldId = Convert.ToInt32(reader["fldId"]);
                    tblFaktura1.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tblFaktura1.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    tblFaktura1.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                    tblFaktura1.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblFaktura1.fldFaktura = reader["fldFaktura"].ToString();
                    tblFaktura1.fldPrice = reader["fldPrice"].ToString();
                    tblFaktura1.tblCustomerId = Convert.ToInt32(reader["tblCustomerId"]);
                    tblFaktura1.fldName = reader["fldName"].ToString();
                    tblFaktura1.fldPhone = reader["fldPhone"].ToString();
                    tblFaktura.Add(tblFaktura1);
                }
                reader.Close();
                command.Connection.Close();
                return tblFaktura;
            }
        }


        //--------------------------------
        // Search unpaid faktura
        //--------------------------------
        public List<tblFaktura> SearchUnpaidFaktura(string search)
        {
            // The parentheses make fldPayment = 0 apply to every OR branch. Since AND binds
            // tighter than OR, removing them would let paid invoices through whenever their phone
            // or number matched. Unlike SearchFaktura, this search also covers phone.
            string sqlQuery = "SELECT fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice, " +
                "tblCustomerId, fldName, fldPhone FROM tblFaktura WHERE fldPayment = 0 AND (fldName LIKE @search OR fldPhone LIKE @search OR fldFakturaNr LIKE @search) " +
                "ORDER BY fldFakturanr DESC";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                // The %text% pattern works as in the other searches; an empty or null search
                // becomes %% and lists every unpaid invoice with a non-NULL name, phone or number.
                command.Parameters.AddWithValue("@search", ('%' + search + '%'));

                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> tblFaktura = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura tblFaktura1 = new tblFaktura();
                    tblFaktura1.fldId = Convert.ToInt32(reader["fldId"]);
                    tblFaktura1.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tblFaktura1.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    tblFaktura1.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                    tblFaktura1.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblFaktura1.fldFaktura = reader["fldFaktura"].ToString();
                    tblFaktura1.fldPrice = reader["fldPrice"].ToString();
                    tblFaktura1.tblCustomerId = Convert.ToInt32(reader["tblCustomerId"]);
                    tblFaktura1.fldName = reader["fldName"].ToString();
                    tblFaktura1.fldPhone = reader["fldPhone"].ToString();
                    tblFaktura.Add(tblFaktura1);
                }
                reader.Close();
                command.Connection.Close();
                return tblFaktura;
            }
        }

        //------------------------------
        // Search faktura
        //------------------------------
        public List<tblFaktura> SearchFaktura(string search)
        {
            // Matches name or invoice number only, across paid and unpaid invoices alike, with the
            // same condition GetSearchCount counts.
            string sqlQuery = "SELECT fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice, " +
                "tblCustomerId, fldName, fldPhone, fldPayment FROM tblFaktura WHERE fldName LIKE @search OR fldFakturaNr LIKE @search " +
                "ORDER BY fldFakturanr DESC";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@search", ('%' + search + '%'));

                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> tblFaktura = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura tblFaktura1 = new tblFaktura();
                    tblFaktura1.fldId = Convert.ToInt32(reader["fldId"]);
                    tblFaktura1.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tblFaktura1.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    tblFaktura1.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                    tblFaktura1.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblFaktura1.fldFaktura = reader["fldFaktura"].ToString();
                    tblFaktura1.fldPrice = reader["fldPrice"].ToString();
                    tblFaktura1.tblCustomerId = Convert.ToInt32(reader["tblCustomerId"]);
                    tblFaktura1.fldName = reader["fldName"].ToString();
                    tblFaktura1.fldPhone = reader["fldPhone"].ToString();
                    tblFaktura1.fldPayment = Convert.ToInt32(reader["fldPayment"]);
                    tblFaktura.Add(tblFaktura1);
                }
                reader.Close();
                command.Connection.Close();
                return tblFaktura;
            }
        }

        /// <summary>
        /// Returns one page of the SearchFaktura matches, numbered by fldId descending after
        /// filtering. Pair it with GetSearchCount for the total: 45 matches at PageSize 20 give 3
        /// pages, and the last page holds rows 41 to 45.
        /// </summary>
        public List<tblFaktura> SearchFakturaWithPaging(int page, int PageSize, string search)
        {
            int start = 1;
            int slut = PageSize;

            // page and PageSize become an inclusive row range here, as in
            // GetAllFakturasWithPaging, so page 2 at PageSize 20 covers rows 21 to 40.
            if (page <= 1)
            {
                start = ((page * PageSize) - PageSize);
                slut = (page * PageSize);
            }
            else
            {
                start = ((page * PageSize) - PageSize) + 1;
                slut = (page * PageSize);
            }

            string orderBy;
            orderBy = "fldId DESC";
             
            string sqlQuery = "SELECT * FROM (select row_number() over(";
            sqlQuery += "ORDER BY " + orderBy;
            // row_number is computed over the filtered rows only. If an invoice is added or
            // removed between calls, the rows on later pages shift.
            sqlQuery += ") as row_number, fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice, " +
                "tblCustomerId, fldName, fldPhone, fldPayment FROM tblFaktura WHERE fldName LIKE @search OR fldFakturaNr LIKE @search) T where row_number BETWEEN " + start + " AND " + slut;
 
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@search", ('%' + search + '%'));

                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> faktura = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura tblFaktura = new tblFaktura();
                    tblFaktura.fldId = Convert.ToInt32(reader["fldId"]);
                    tblFaktura.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tblFaktura.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    tblFaktura.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                    tblFaktura.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblFaktura.fldFaktura = reader["fldFaktura"].ToString();
                    tblFaktura.fldPrice = reader["fldPrice"].ToString();
                    tblFaktura.tblCustomerId = Convert.ToInt32(reader["tblCustomerId"]);
                    tblFaktura.fldName = reader["fldName"].ToString();
                    tblFaktura.fldPhone = reader["fldPhone"].ToString();
                    tblFaktura.fldPayment = Convert.ToInt32(reader["fldPayment"]);
                    faktura.Add(tblFaktura);
                }
                reader.Close();
                command.Connection.Close();
                return faktura;
            }
        }

        /// <summary>
        /// Returns every invoice whose fldDate equals the given value, highest invoice number
        /// first. The length of this list equals what GetDateCount returns for the same date.
        /// </summary>
        public List<tblFaktura> SearchFakturaByDate(DateTime date)
        {
            string sqlQuery = "SELECT fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice, " +
                "tblCustomerId, fldName, fldPhone, fldPayment FROM tblFaktura WHERE fldDate = @date " +
                "ORDER BY fldFakturanr DESC";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@date", date);

                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> tblFaktura = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura tblFaktura1 = new tblFaktura();
                    tblFaktura1.fldId = Convert.ToInt32(reader["fldId"]);
                    tblFaktura1.fldDate = Convert.ToDateTime(reader["fldDate"]);
                    tblFaktura1.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    tblFaktura1.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                    tblFaktura1.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblFaktura1.fldFaktura = reader["fldFaktura"].ToString();
                    tblFaktura1.fldPrice = reader["fldPrice"].ToString();
                    tblFaktura1.tblCustomerId = Convert.ToInt32(reader["tblCustomerId"]);
                    tblFaktura1.fldName = reader["fldName"].ToString();
                    tblFaktura1.fldPhone = reader["fldPhone"].ToString();
                    tblFaktura1.fldPayment = Convert.ToInt32(reader["fldPayment"]);
                    tblFaktura.Add(tblFaktura1);
                }
                reader.Close();
                command.Connection.Close();
                return tblFaktura;
            }
        }

            //------------------------------
            // Search faktura by date with paging
            //------------------------------
            public List<tblFaktura> SearchFakturaByDateWithPaging(int page, int PageSize, DateTime date)

            {
                int start = 1;
                int slut = PageSize;

                // The row range comes from page and PageSize as in the other paged methods: page 1
                // gives 0..PageSize, later pages start one past the previous end.
                if (page <= 1)
                {
                    start = ((page * PageSize) - PageSize);
                    slut = (page * PageSize);
                }
                else
                {
                    start = ((page * PageSize) - PageSize) + 1;
                    slut = (page * PageSize);
                }

                string orderBy;
                orderBy = "fldId DESC";
             
                string sqlQuery = "SELECT * FROM (select row_number() over(";
                sqlQuery += "ORDER BY " + orderBy;
                // The date filter runs inside the derived table before numbering, so page 1 starts
                // at the highest fldId on that date.
                sqlQuery += ") as row_number, fldId, fldDate, fldFakturaNr, fldRegistrationNumber, fldCarbrand, fldFaktura, fldPrice, " +
                    "tblCustomerId, fldName, fldPhone, fldPayment FROM tblFaktura WHERE fldDate = @date) T where row_number BETWEEN " + start + " AND " + slut;
  
                using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
                {
                    // The DateTime goes in as a typed parameter, so its time of day takes part in
                    // the equality test.
                    command.Parameters.AddWithValue("@date", date);

                    SqlDataReader reader = command.ExecuteReader();

                    List<tblFaktura> faktura = new List<tblFaktura>();
                    while (reader.Read())
                    {
                        tblFaktura tblFaktura = new tblFaktura();
                        tblFaktura.fldId = Convert.ToInt32(reader["fldId"]);
                        tblFaktura.fldDate = Convert.ToDateTime(reader["fldDate"]);
                        tblFaktura.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                        tblFaktura.fldRegistrationNumber = reader["fldRegistrationNumber"].ToString();
                        tblFaktura.fldCarBrand = reader["fldCarBrand"].ToString();
                        tblFaktura.fldFaktura = reader["fldFaktura"].ToString();
                        tblFaktura.fldPrice = reader["fldPrice"].ToString();
                        tblFaktura.tblCustomerId = Convert.ToInt32(reader["tblCustomerId"]);
                        tblFaktura.fldName = reader["fldName"].ToString();
                        tblFaktura.fldPhone = reader["fldPhone"].ToString();
                        tblFaktura.fldPayment = Convert.ToInt32(reader["fldPayment"]);
                        faktura.Add(tblFaktura);
                    }
                    reader.Close();
                    command.Connection.Close();
                    return faktura;
                }
            }
            //-----------------------------------------------------
            // Get fakturas from x to y Date
            //-----------------------------------------------------
            public List<tblFaktura> GetFakturasBetween2Dates(DateTime from, DateTime to)
        {
            // Both bounds are inclusive, so rows equal to from or to are returned. Only three
            // columns are read, and results come in fldId order rather than by invoice number.
            string sqlQuery = "SELECT fldFaktura, fldDate, fldId FROM tblFaktura WHERE fldDate >= @from AND fldDate <= @to ORDER BY fldId";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@from", from);
                command.Parameters.AddWithValue("@to", to);

                SqlDataReader reader = command.ExecuteReader();

                List<tblFaktura> fakturas = new List<tblFaktura>();

                while (reader.Read())
                {
                    tblFaktura faktura = new tblFaktura();
                    faktura.fldFaktura = reader["fldFaktura"].ToString();
                    // The date passes through its text form before parsing, using the thread's
                    // current culture both ways. The default text form carries no fractions of a
                    // second, so those are dropped.
                    faktura.fldDate = Convert.ToDateTime(reader["fldDate"].ToString());
                    faktura.fldId = Convert.ToInt32(reader["fldId"]);
                    fakturas.Add(faktura);
                }
                reader.Close();
                command.Connection.Close();
                return fakturas;
            }
        }
    }
}
