/*
 * Reads invoice data from SQL Server and turns each result row into a tblFaktura or
 * tblFakturaReturn object for display. The tables involved are tblFaktura, its payment rows in
 * tblBetaling, tblPayment and tblCustomer. Every query method follows the same steps: build a SQL
 * string, run it on a connection from the inherited CreateConnection, map rows while reading, then
 * close the reader and the connection before returning. The paged methods turn a page number into
 * a row_number window. The count methods return totals for that paging. Week filters share
 * FirstDateOfWeekISO8601 to find the Monday that starts an ISO week. Apart from what
 * Repo<tblFaktura> provides, the class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows;


namespace Repository
{
    /// <summary>
    /// Query class for invoices. Its methods assume the queried columns exist under these exact
    /// names, because rows are read by column name and a missing name throws while reading.
    /// </summary>
    public class Faktura_Factory:Repo<tblFaktura>
    {
        public Faktura_Factory()
        {
        }

        /// <summary>
        /// Returns plain tblFaktura rows for one customer. sort 0 orders by invoice number and sort
        /// 1 by date; any other value, such as 2 or -5, orders by price. asc picks ASC or DESC, and
        /// only the column and direction words are appended to the SQL text.
        /// </summary>
        public List<tblFaktura> GetFakturaByUserID(int id, int sort, bool asc)
        {
            string command = "SELECT fldFile, fldDate, fldPrice, fldId, fldFakturaNr FROM tblFaktura WHERE tblCustomerfldId = @id";
            if (sort == 0)
            {
                command += " ORDER BY fldFakturaNr";
            }
            else if (sort == 1)
            {
                command += " ORDER BY fldDate";
            }
            else
            {
                command += " ORDER BY fldPrice";
            }
            if (asc)
            {
                command += " ASC";
            }
            else
            {
                command += " DESC";
            }
            // ExecuteReader needs an open connection, so this code relies on CreateConnection
            // handing one back already open. The using block disposes only the command.
            using (SqlCommand cmd = new SqlCommand(command, CreateConnection()))
            {
                // The customer id goes in as a parameter; the ORDER BY pieces above are fixed
                // strings chosen by the sort and asc values.
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFaktura> myList = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura faktura = new tblFaktura();
                    faktura.fldFile = reader["fldFile"].ToString();
                    // The value is turned into text and parsed back with the current culture, so
                    // the column's value must format and parse under the same culture.
                    faktura.fldDate = Convert.ToDateTime(reader["fldDate"].ToString());
                    faktura.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    faktura.fldId = Convert.ToInt32(reader["fldId"]);
                    faktura.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    myList.Add(faktura);
                }
                // The reader is closed before its connection. Both are closed on this path and the
                // list is handed back after that, empty if the customer has no invoices.
                reader.Close();
                cmd.Connection.Close();
                return myList;
            }
        }

        /// <summary>
        /// Total for GetAllFakturasWithPaging with the same search, date and type. type true
        /// searches price or invoice number as text; type false matches an exact date.
        /// COUNT(tblBetaling.fldId) skips NULLs, so an invoice with no payment row adds 0 despite
        /// the LEFT JOIN, while one with three payment rows adds 3, the same per-payment-row unit
        /// the paged query numbers.
        /// </summary>
        public int GetCount(string search, DateTime date,bool type)
        {
            int count = 0;
            string command =
                "SELECT COUNT(tblBetaling.fldId) AS count FROM tblFaktura LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldId LEFT JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid";
            if (type)
            {
                // LIKE on the numeric price makes SQL Server compare it as text, so a search of
                // "50" matches any price whose text contains 50. The invoice number is cast to
                // varchar(10) for the same reason.
                command += " WHERE fldPrice LIKE @search OR CAST(tblFaktura.fldFakturaNr AS varchar(10)) LIKE @search";
            }
            else
            {
                // Equality on dates means the stored value must match @date exactly, time part
                // included, on either the invoice or the payment row.
                command += " WHERE tblFaktura.fldDate = @date OR tblBetaling.fldDate = @date";
            } 


            using (SqlCommand cmd = new SqlCommand(command, CreateConnection()))
            {

                if (type)
                {
                    // The search text is wrapped in % so it matches anywhere in the value: "12"
                    // becomes "%12%". An empty search becomes "%%", which matches every non-null
                    // value.
                    cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@date", date);
                }

                SqlDataReader reader = cmd.ExecuteReader();
                // A COUNT query always returns one row, so this branch is the normal path; the
                // fallback below returns 0.
                if (reader.Read())
                {
                    count = Convert.ToInt32(reader["count"]);

                    reader.Close();
                    cmd.Connection.Close();
                    return count;
                }
                reader.Close();
                cmd.Connection.Close();
                return count;
            }
        }

        /// <summary>
        /// Returns one page of payment rows for the invoice list. The INNER JOIN to tblBetaling
        /// yields one row per payment, and invoices without payments are left out. The search, date
        /// and type filters mirror GetCount(search, date, type), so that count gives the number of
        /// rows to page through.
        /// </summary>
        public List<tblFakturaReturn> GetAllFakturasWithPaging(int page, int PageSize, string search, DateTime date, bool type)
        {
            int start = 1;
            int end = PageSize;
            // Worked numbers: page 3 with PageSize 10 gives start 21 and end 30. Page 1 gives
            // start 0 and end 10, which covers rows 1 to 10 because row_number starts at 1. Page 0
            // gives -10 to 0, and negative pages give windows below 1, so both return an empty
            // list.
            if (page <= 1)
            {
                start = (page * PageSize) - PageSize;
                end = (page * PageSize);
            }
            else
            {
                start = (page * PageSize) - PageSize + 1;
                end = (page * PageSize);
            }


            string command = "SELECT * FROM (select row_number() over(";
            // This ordering decides which rows land on which page: newest payment date first, then
            // highest invoice number, then lowest remaining amount. Changing it moves rows between
            // pages.
            command += "ORDER BY tblBetaling.fldDate DESC, tblFaktura.fldFakturanr DESC, tblBetaling.fldRestbeloeb ASC";
            // tblPayment is joined through the payment row's fldPayment, so the payment name and
            // fldPaymentid describe the individual payment rather than the invoice.
            command += ") as row_number,  fldFirstPayment, fldRestbetaling, tblPayment.fldId AS fldPaymentid, fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, tblCustomerfldId, tblBetaling.fldId AS betalingId from tblFaktura INNER JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid LEFT JOIN tblPayment ON tblBetaling.fldPayment = tblPayment.fldId LEFT JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId";

            if (type)
            {
                command += " WHERE fldPrice LIKE @search OR CAST(tblFaktura.fldFakturaNr AS varchar(10)) LIKE @search";
            }
            else
            {
                command += " WHERE tblBetaling.fldDate = @date OR tblFaktura.fldDate = @date";
            }


            // start and end are ints computed above and appended as text. The outer query keeps
            // rows whose row_number falls inside the inclusive window.
            command += ") T where row_number BETWEEN " + start + " AND " + end; 


            using (SqlCommand cmd = new SqlCommand(command, CreateConnection()))
            {
                if (type)
                {
                    cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@date", date);
                }
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();
                    // The list shows the payment date, not the invoice date. Convert.ToDateTime on
                    // a NULL betaling_date throws, so this mapping needs every payment row to have
                    // a date.
                    item.fldDate = Convert.ToDateTime(reader["betaling_date"]).ToShortDateString();
                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    // The number is formatted with five zero-padded digits after "F ": 42 becomes
                    // "F 00042". Longer numbers keep all their digits, so 123456 becomes "F
                    // 123456".
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    item.fldPayment = reader["fldPayment"].ToString();

                    decimal fldBalance;
                    // A NULL column gives an empty string, the parse fails, and fldBalance stays
                    // 0, so a missing amount reads as zero paid.
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);

                    decimal fldRestBalance;

                    item.fldPayment = reader["fldPayment"].ToString();
                    // An empty name means the LEFT JOIN found no tblPayment row. Such rows count
                    // as fully paid: a price of 500 gives fldIndbetalt 500 and fldRestBetaling 0,
                    // and fldPaymentid keeps its default value.
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";

                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = 0;
                        item.fldIndbetalt = item.fldPrice;
                    }
                    else
                    {
                        // fldPaymentid is set only when a payment name exists. The visibility test
                        // below reads it.
                        item.fldPaymentid = Convert.ToInt32(reader["fldPaymentid"].ToString());

                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = fldRestBalance;
                        item.fldIndbetalt = fldBalance;
                    }
                    item.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    // Each row with a positive customer id triggers a separate
                    // Repo<tblCustomer>.Get lookup, so a 20-row page can cost up to 20 extra
                    // queries. An id of 0 or less shows the fixed label instead.
                    if (item.tblCustomerfldId > 0)
                    {
                        Repo<tblCustomer> repo = new Repo<tblCustomer>();
                        item.fldName = repo.Get(item.tblCustomerfldId).fldName;
                    }
                    else
                    {
                        item.fldName = "Simpel faktura";
                    }

                    item.tblBetalingsid = Convert.ToInt32(reader["betalingId"]);


                    decimal restbetaling;
                    // This is the separately selected fldRestbetaling column, not
                    // tblBetaling.fldRestbeloeb. Both must be zero for the row to become visible.
                    decimal.TryParse(reader["fldRestbetaling"].ToString(), out restbetaling);
                    
                    // The row is Visible only when every condition holds: payment id not 4, no
                    // remaining payment amount, a price above 0, fldRestbetaling not above 0, and
                    // the row flagged as first payment. For example, price 500, payment id 2, both
                    // remainders 0 and first payment true gives Visible. Setting either remainder
                    // to 0.01 gives Hidden.
                    if (item.fldPaymentid == 4 || item.fldRestBetaling > 0 || item.fldPrice <= 0 || restbetaling > 0 || !Convert.ToBoolean(reader["fldFirstPayment"]))
                    {
                        item.visible = Visibility.Hidden;
                    }
                    else
                    {
                        item.visible = Visibility.Visible;
                    }

                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        /// <summary>
        /// Returns a page of invoices with tblPaymentfldId 4 and a positive fldRestbetaling, one
        /// row per invoice because tblBetaling is not joined. order 1 sorts by name, 2 by date and
        /// 3 by price; any other value sorts by invoice id. asc sets the direction. Page numbers
        /// map to row windows as in GetAllFakturasWithPaging.
        /// </summary>
        public List<tblFakturaReturn> GetAllUnpaidFakturasWithPaging(int page, int PageSize, int order, bool asc)
        {
            int start = 1;
            int end = PageSize;
            if (page <= 1)
            {
                start = (page * PageSize) - PageSize;
                end = (page * PageSize);
            }
            else
            {
                start = (page * PageSize) - PageSize + 1;
                end = (page * PageSize);
            }
            string command = "SELECT * FROM (select row_number() over(";
            // Only fixed ORDER BY strings are appended, so order and asc cannot inject SQL text.
            // An order of 9 falls through to tblFaktura.fldID.
            if (order == 1)
            {
                command += "ORDER BY fldName";
            }
            else if (order == 2)
            {
                command += "ORDER BY fldDate";
            }
            else if (order == 3)
            {
                command += "ORDER BY fldPrice";
            }
            else
            {
                command += "ORDER BY tblFaktura.fldID";
            }
            if (asc)
            {
                command += " ASC";
            }
            else
            {
                command += " DESC";
            }
            // The WHERE clause sits inside the row_number subquery, so only matching invoices are
            // numbered, and each page holds up to PageSize of them.
            command += ") as row_number, fldFile, fldDate, fldPrice, tblFaktura.fldId, tblPaymentfldId, tblCustomerfldId, fldPayment, fldName, fldFakturaNr, fldRestbetaling " +
                       "from tblFaktura " +
                       "tblFaktura " +
                       "LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldId " +
                       "LEFT JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId " +
                       "where tblPaymentfldId = 4 AND fldRestbetaling > 0" +
                       ") T where row_number BETWEEN " + start + " AND " + end;
            using (SqlCommand cmd = new SqlCommand(command, CreateConnection()))
            {
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();
                    item.fldDate = Convert.ToDateTime(reader["fldDate"].ToString()).ToShortDateString();
                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    // A new Betaling_factory and one extra query run for every row read.
                    Betaling_factory bFactory = new Betaling_factory();
                    tblBetaling latestDate = bFactory.GetHighestDateForFakturaId(item.fldId);
                    // The returned tblBetaling replaces the invoice date only when its fldId is
                    // above 0. Otherwise the invoice's own date stays.
                    if (latestDate.fldId > 0)
                    {
                        item.fldDate = latestDate.fldDate.ToShortDateString();
                    }
                    
                    item.tblPaymentfldId = Convert.ToInt32(reader["tblPaymentfldId"]);
                    item.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    item.fldPayment = reader["fldPayment"].ToString();
                    // The filter requires fldRestbetaling > 0, so this column is never NULL here
                    // and Convert.ToDecimal does not meet DBNull.
                    item.fldRestBetaling = Convert.ToDecimal(reader["fldRestBetaling"]);
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";
                    }
                    // Invoices with no matching customer get an empty name, because
                    // DBNull.ToString() returns an empty string.
                    item.fldName = reader["fldName"].ToString();
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }
        /// <summary>
        /// Counts invoices whose tblPaymentfldId is 1. It reads tblFaktura alone, so the count is
        /// per invoice, not per payment row.
        /// </summary>
        public int GetCount()
        {
            int count = 0;
            string command =
                "SELECT COUNT(fldId) AS count FROM tblFaktura WHERE tblPaymentfldId = 1";
            using (SqlCommand cmd = new SqlCommand(command, CreateConnection()))
            {
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    count = Convert.ToInt32(reader["count"]);

                    reader.Close();
                    cmd.Connection.Close();
                    return count;
                }
                reader.Close();
                cmd.Connection.Close();
                return count;
            }
        }
        /// <summary>
        /// Returns one customer's invoices whose price contains the search text. The LEFT JOIN to
        /// tblBetaling gives an invoice with three payments three rows, and an invoice with none
        /// one row with NULL payment columns.
        /// </summary>
        public List<tblFakturaReturn> SearchFakturaByUserIDAndPrice(int id, string search)
        {
            // Here tblPayment is joined through the invoice's tblPaymentfldId, unlike the paged
            // queries that join through the payment row.
            using (SqlCommand cmd = new SqlCommand("SELECT fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, tblBetaling.fldId AS betalingId" +
                                            " FROM tblFaktura" +
                                            " LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldid" +
                                            " LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid " +
                                            " WHERE tblCustomerfldId = @id AND fldPrice LIKE @search ORDER BY tblBetaling.fldDate DESC, tblFaktura.fldDate DESC, fldFakturaNr DESC, tblBetaling.fldID DESC", CreateConnection()))
            {
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader reader = cmd.ExecuteReader();




                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();

                    // The later of the invoice date and the payment date is shown. A NULL payment
                    // date makes TryParse fail and leave DateTime.MinValue, so the invoice date
                    // wins. If the invoice is dated day 5 and the payment day 12, day 12 is shown.
                    DateTime fldDate = Convert.ToDateTime(reader["fldDate"].ToString());
                    DateTime betalingsDate;
                    DateTime.TryParse(reader["betaling_date"].ToString(), out betalingsDate);

                    if (fldDate > betalingsDate)
                    {
                        item.fldDate = fldDate.ToShortDateString();
                    }
                    else
                    {
                        item.fldDate = betalingsDate.ToShortDateString();
                    }

                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    item.fldPayment = reader["fldPayment"].ToString();
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";
                    }

                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    item.fldIndbetalt = fldBalance;

                    decimal fldRestBalance;
                    decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                    item.fldRestBetaling = fldRestBalance;


                    int betalingId = 0;
                    int.TryParse(reader["betalingId"].ToString(), out betalingId);
                    // betalingId is 0 when the payment row is missing. The invoice-level payment
                    // name is then kept; otherwise it is replaced by the GetPaymentByBetalingsId
                    // result, one extra query per row.
                    if (betalingId > 0)
                    {
                        Betaling_factory bFactory = new Betaling_factory();
                        item.fldPayment = bFactory.GetPaymentByBetalingsId(betalingId);
                    }

                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        public List<tblFakturaReturn> SearchFakturaByUserIDAndDate(int id, DateTime date)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, tblBetaling.fldId AS betalingId FROM tblFaktura LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldid LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid  WHERE tblCustomerfldId = @id AND tblBetaling.fldDate = @date ORDER BY tblBetaling.fldDate DESC, tblFaktura.fldFakturanr DESC, tblBetaling.fldRestbeloeb ASC", CreateConnection()))
            {
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@date", date);
                SqlDataReader reader = cmd.ExecuteReader();




                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();

                    // Invoice date against payment date, keeping the later one, exactly as in the
                    // price search.
                    DateTime fldDate = Convert.ToDateTime(reader["fldDate"].ToString());
                    DateTime betalingsDate;
                    DateTime.TryParse(reader["betaling_date"].ToString(), out betalingsDate);

                    if (fldDate > betalingsDate)
                    {
                        item.fldDate = fldDate.ToShortDateString();
                    }
                    else
                    {
                        item.fldDate = betalingsDate.ToShortDateString();
                    }

                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    item.fldPayment = reader["fldPayment"].ToString();
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";
                    }

                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    item.fldIndbetalt = fldBalance;

                    decimal fldRestBalance;
                    decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                    item.fldRestBetaling = fldRestBalance;


                    int betalingId = 0;
                    int.TryParse(reader["betalingId"].ToString(), out betalingId);
                    // The per-payment name lookup overrides the invoice-level name whenever a
                    // payment row id was read.
                    if (betalingId > 0)
                    {
                        Betaling_factory bFactory = new Betaling_factory();
                        item.fldPayment = bFactory.GetPaymentByBetalingsId(betalingId);
                    }

                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        public List<tblFakturaReturn> SearchFakturaByDate(DateTime date, int order, bool asc)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFirstPayment, fldFakturaNr, tblPayment.fldPayment, fldChecked, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, fldPhone, fldChecked, tblBetaling.fldId AS betalingId " +
                                            "FROM tblFaktura " +
                                            "INNER JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid " +
                                            "LEFT JOIN tblPayment ON tblBetaling.fldPayment = tblPayment.fldid " +
                                            "LEFT JOIN tblCustomer ON tblCustomerfldId = tblcustomer.fldId " +
                                            "WHERE tblBetaling.fldDate = @date ORDER BY tblFaktura.fldFakturanr ASC", CreateConnection()))
            {

                cmd.Parameters.AddWithValue("@date", date);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();

                    DateTime fldDate = Convert.ToDateTime(reader["fldDate"].ToString());
                    DateTime betalingsDate;
                    DateTime.TryParse(reader["betaling_date"].ToString(), out betalingsDate);

                    if (fldDate > betalingsDate)
                    {
                        item.fldDate = fldDate.ToShortDateString();
                    }
                    else
                    {
                        item.fldDate = betalingsDate.ToShortDateString();
                    }
                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
  
                    item.fldPayment = reader["fldPayment"].ToString();
                    // fldChecked must be non-NULL in every row; Convert.ToBoolean on DBNull
                    // throws.
                    item.fldChecked = Convert.ToBoolean(reader["fldChecked"]);

                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";
                    }

                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    item.fldIndbetalt = fldBalance;

                    decimal fldRestBalance;
                    decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                    item.fldRestBetaling = fldRestBalance;

                    item.fldPhone = reader["fldPhone"].ToString();
                    // A blank phone, including NULL from a missing customer, is shown as "N/A".
                    if (item.fldPhone == "")
                    {
                        item.fldPhone = "N/A";
                    }
                    // First-payment rows are labelled "Faktura", others "Delbetaling". Zeroing the
                    // price on the others means a sum of fldPrice over this list only includes
                    // prices from first-payment rows.
                    if (Convert.ToBoolean(reader["fldFirstPayment"]))
                    {
                        item.fakturaType = "Faktura";
                    }
                    else
                    {
                        item.fakturaType = "Delbetaling";
                        item.fldPrice = 0;
                    }
                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        /// <summary>
        /// Picks which WHERE clause and parameters GetFakturasWithPaging and GetPageCount use. Each
        /// method switches on it twice, once for the SQL and once for the parameters, and the two
        /// must stay in step.
        /// </summary>
        public enum FakturaGetType
        {
            Year,
            Month,
            Date,
            Week
        };

        /// <summary>
        /// Returns one page of payment rows filtered by the period around date that type selects.
        /// Page numbers map to row windows as in GetAllFakturasWithPaging, and GetPageCount with
        /// the same date and type gives the number of pages.
        /// </summary>
        public List<tblFakturaReturn> GetFakturasWithPaging(DateTime date, int page, int PageSize, FakturaGetType type)
        {
            int start = 1;
            int end = PageSize;
            if (page <= 1)
            {
                start = (page * PageSize) - PageSize;
                end = (page * PageSize);
            }
            else
            {
                start = (page * PageSize) - PageSize + 1;
                end = (page * PageSize);
            }
            string command = "SELECT * FROM (select row_number() over(";
            command += " ORDER BY tblBetaling.fldDate DESC, tblFaktura.fldDate DESC, fldFakturaNr DESC, tblBetaling.fldID DESC";
            command += ") as row_number, fldRestbetaling, tblPayment.fldId AS fldPaymentid, fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, tblCustomerfldId, tblBetaling.fldId AS betalingId, fldFirstPayment from tblFaktura INNER JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid LEFT JOIN tblPayment ON tblBetaling.fldPayment = tblPayment.fldId LEFT JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId";
            // A type value with no case here appends no WHERE clause and binds no parameters, so
            // every joined row is paged.
            switch (type)
            {
                case FakturaGetType.Year:
                    // Year and Month match on either the invoice date or the payment date. A
                    // payment made in the period on an older invoice is therefore included.
                    command += " WHERE (YEAR(tblfaktura.fldDate) = @year) OR (YEAR(tblBetaling.fldDate) = @year)";
                    break;
                case FakturaGetType.Month:
                    command += " WHERE (MONTH(tblfaktura.fldDate) = @month AND YEAR(tblfaktura.fldDate) = @year) OR (MONTH(tblBetaling.fldDate) = @month AND YEAR(tblBetaling.fldDate) = @year)";
                    break;
                case FakturaGetType.Date:
                    command += " WHERE tblBetaling.fldDate = @date";
                    break;
                case FakturaGetType.Week:
                    // The casts drop the time part. BETWEEN is inclusive, so the range runs from
                    // Monday to Sunday of the ISO week.
                    command += " WHERE (tblFaktura.fldDate BETWEEN cast(@EnteredBeginDate as date) AND cast(@EnteredEndDate as date)) OR (tblBetaling.fldDate BETWEEN cast(@EnteredBeginDate as date) AND cast(@EnteredEndDate as date))";
                    break;
            }


            command += ") T where row_number BETWEEN " + start + " AND " + end; 


            using (SqlCommand cmd = new SqlCommand(command, CreateConnection()))
            {
                switch (type)
                {
                    case FakturaGetType.Year:
                        cmd.Parameters.AddWithValue("@year", date.Year);
                        break;
                    case FakturaGetType.Month:
                        cmd.Parameters.AddWithValue("@month", date.Month);
                        cmd.Parameters.AddWithValue("@year", date.Year);
                        break;
                    case FakturaGetType.Date:
                        cmd.Parameters.AddWithValue("@date", date);
                        break;
                    case FakturaGetType.Week:
                        // ISOWeek.GetYear is used instead of date.Year because a late-December
                        // date can belong to week 1 of the next ISO year, and must then be looked
                        // up with that year.
                        cmd.Parameters.AddWithValue("@EnteredBeginDate", FirstDateOfWeekISO8601(ISOWeek.GetYear(date), ISOWeek.GetWeekOfYear(date)));
                        cmd.Parameters.AddWithValue("@EnteredEndDate", FirstDateOfWeekISO8601(ISOWeek.GetYear(date), ISOWeek.GetWeekOfYear(date)).AddDays(6));
                        break;
                }
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();
                    // The payment date is shown; the INNER JOIN ensures a payment row exists for
                    // each result.
                    item.fldDate = Convert.ToDateTime(reader["betaling_date"]).ToShortDateString();
                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    item.fldPayment = reader["fldPayment"].ToString();
                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    decimal fldRestBalance;
                    item.fldPayment = reader["fldPayment"].ToString();
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";


                        // With no payment name the row counts as fully paid, as in
                        // GetAllFakturasWithPaging. fldRestBalance is filled but not used on this
                        // branch.
                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = 0;
                        item.fldIndbetalt = item.fldPrice;
                    }
                    else
                    {
                        item.fldPaymentid = Convert.ToInt32(reader["fldPaymentid"].ToString());

                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = fldRestBalance;
                        item.fldIndbetalt = fldBalance;
                    }
                    item.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    if (item.tblCustomerfldId > 0)
                    {
                        Repo<tblCustomer> repo = new Repo<tblCustomer>();
                        item.fldName = repo.Get(item.tblCustomerfldId).fldName;
                    }
                    else
                    {
                        item.fldName = "Simpel faktura";
                    }

                    item.tblBetalingsid = Convert.ToInt32(reader["betalingId"]);


                    decimal restbetaling;
                    decimal.TryParse(reader["fldRestbetaling"].ToString(), out restbetaling);

                    // Same visibility rule as GetAllFakturasWithPaging. The price is not zeroed
                    // for "Delbetaling" rows here, unlike SearchFakturaByDate.
                    if (item.fldPaymentid == 4 || item.fldRestBetaling > 0 || item.fldPrice <= 0 || restbetaling > 0 || !Convert.ToBoolean(reader["fldFirstPayment"]))
                    {
                        item.visible = Visibility.Hidden;
                    }
                    else
                    {
                        item.visible = Visibility.Visible;
                    }
                    if (Convert.ToBoolean(reader["fldFirstPayment"]))
                    {
                        item.fakturaType = "Faktura";
                    }
                    else
                    {
                        item.fakturaType = "Delbetaling";
                    }
                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        /// <summary>
        /// Returns the number of pages, not rows, for GetFakturasWithPaging with the same date and
        /// type. COUNT(tblBetaling.fldId) counts only rows that have a payment row, the same unit
        /// the paged query numbers.
        /// </summary>
        public int GetPageCount(DateTime date, FakturaGetType type, int pagesize)
        {
            string command = "SELECT COUNT(tblBetaling.fldId) as count FROM tblFaktura LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldid LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid LEFT JOIN tblCustomer ON tblCustomerfldId = tblcustomer.fldId";
            // These WHERE clauses must match the ones in GetFakturasWithPaging, or the page count
            // and the pages will disagree.
            switch (type)
            {
                case FakturaGetType.Year:
                    command += " WHERE (YEAR(tblfaktura.fldDate) = @year) OR (YEAR(tblBetaling.fldDate) = @year)";
                    break;
                case FakturaGetType.Month:
                    command += " WHERE (MONTH(tblfaktura.fldDate) = @month AND YEAR(tblfaktura.fldDate) = @year) OR (MONTH(tblBetaling.fldDate) = @month AND YEAR(tblBetaling.fldDate) = @year)";
                    break;
                case FakturaGetType.Date:
                    command += " WHERE tblBetaling.fldDate = @date";
                    break;
                case FakturaGetType.Week:
                    command += " WHERE (tblFaktura.fldDate BETWEEN cast(@EnteredBeginDate as date) AND cast(@EnteredEndDate as date)) OR (tblBetaling.fldDate BETWEEN cast(@EnteredBeginDate as date) AND cast(@EnteredEndDate as date))";
                    break;
            }
            int count = 0;
            using (SqlCommand cmd = new SqlCommand(command, CreateConnection()))
            {
                switch (type)
                {
                    case FakturaGetType.Year:
                        cmd.Parameters.AddWithValue("@year", date.Year);
                        break;
                    case FakturaGetType.Month:
                        cmd.Parameters.AddWithValue("@month", date.Month);
                        cmd.Parameters.AddWithValue("@year", date.Year);
                        break;
                    case FakturaGetType.Date:
                        cmd.Parameters.AddWithValue("@date", date);
                        break;
                    case FakturaGetType.Week:
                        cmd.Parameters.AddWithValue("@EnteredBeginDate", FirstDateOfWeekISO8601(ISOWeek.GetYear(date), ISOWeek.GetWeekOfYear(date)));
                        cmd.Parameters.AddWithValue("@EnteredEndDate", FirstDateOfWeekISO8601(ISOWeek.GetYear(date), ISOWeek.GetWeekOfYear(date)).AddDays(6));
                        break;
                }
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    count = Convert.ToInt32(reader["count"]);

                    reader.Close();
                    cmd.Connection.Close();
                    // Ceiling division: 25 rows at pagesize 10 gives 2 full pages plus a remainder
                    // of 5, so 3 pages. 20 rows gives exactly 2, and 0 rows gives 0. A pagesize of
                    // 0 throws DivideByZeroException.
                    int pagecount = count / pagesize;
                    if (count % pagesize > 0)
                    {
                        pagecount++;
                    }
                    return pagecount;
                }
                reader.Close();
                cmd.Connection.Close();
                // COUNT always returns a row, so this fallback returns 0.
                return count;
            }
        }

        /// <summary>
        /// Returns every invoice and payment row dated in the given month and year, ordered by
        /// invoice number. The LEFT JOIN keeps invoices without payments as single rows with NULL
        /// payment columns, which the DBNull checks below handle.
        /// </summary>
        public List<tblFakturaReturn> GetFakturasByMonthAndYear(int month, int year)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblPayment.fldId AS fldPaymentid, fldChecked, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, fldFirstPayment, fldRestbetaling, fldPhone, fldChecked, tblBetaling.fldId AS betalingId FROM tblFaktura LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldid LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid LEFT JOIN tblCustomer ON tblCustomerfldId = tblcustomer.fldId  WHERE (MONTH(tblfaktura.fldDate) = @month AND YEAR(tblfaktura.fldDate) = @year) OR (MONTH(tblBetaling.fldDate) = @month AND YEAR(tblBetaling.fldDate) = @year) ORDER BY fldFakturaNr ASC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@month", month);
                cmd.Parameters.AddWithValue("@year", year);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();
                    // When there is no payment date, the invoice date is shown instead, so rows
                    // without payments do not throw.
                    item.fldDate = Convert.ToDateTime(reader["betaling_date"] == DBNull.Value ? reader["fldDate"] : reader["betaling_date"]).ToShortDateString();
                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    item.fldPayment = reader["fldPayment"].ToString();
                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    decimal fldRestBalance;
                    // Here the payment name comes from the invoice's tblPaymentfldId join. An
                    // empty name treats the row as fully paid, with rest 0 and paid equal to the
                    // price.
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";


                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = 0;
                        item.fldIndbetalt = item.fldPrice;
                    }
                    else
                    {
                        item.fldPaymentid = Convert.ToInt32(reader["fldPaymentid"].ToString());

                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = fldRestBalance;
                        item.fldIndbetalt = fldBalance;
                    }

                    // A missing payment row gives a tblBetalingsid of 0 instead of a conversion
                    // error.
                    item.tblBetalingsid = reader["betalingId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["betalingId"]);


                    // A NULL first-payment flag, as on an invoice with no payment row, counts as
                    // true, so such rows are labelled "Faktura" and can pass the visibility test.
                    bool firstPayment = reader["fldFirstPayment"] == DBNull.Value || Convert.ToBoolean(reader["fldFirstPayment"]);
                    decimal restbetaling;
                    decimal.TryParse(reader["fldRestbetaling"].ToString(), out restbetaling);

                    // Same visibility conditions as the paged methods, using the NULL-safe
                    // firstPayment flag.
                    if (item.fldPaymentid == 4 || item.fldRestBetaling > 0 || item.fldPrice <= 0 || restbetaling > 0 || !firstPayment)
                    {
                        item.visible = Visibility.Hidden;
                    }
                    else
                    {
                        item.visible = Visibility.Visible;
                    }
                    if (firstPayment)
                    {
                        item.fakturaType = "Faktura";
                    }
                    else
                    {
                        item.fakturaType = "Delbetaling";
                        // The price is zeroed for follow-up payment rows, as in
                        // SearchFakturaByDate, so a sum of fldPrice only includes first-payment
                        // rows.
                        item.fldPrice = 0;
                    }
                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        /// <summary>
        /// Same row mapping as GetFakturasByMonthAndYear, for a whole year, ordered newest payment
        /// first. Unlike the month version, "Delbetaling" rows keep their price.
        /// </summary>
        public List<tblFakturaReturn> GetFakturasByYear(int year)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblPayment.fldId AS fldPaymentid, fldChecked, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, fldFirstPayment, fldRestbetaling,fldPhone, fldChecked, tblBetaling.fldId AS betalingId FROM tblFaktura LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldid LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid LEFT JOIN tblCustomer ON tblCustomerfldId = tblcustomer.fldId  WHERE (YEAR(tblfaktura.fldDate) = @year) OR (YEAR(tblBetaling.fldDate) = @year) ORDER BY tblBetaling.fldDate DESC, tblFaktura.fldDate DESC, fldFakturaNr DESC, tblBetaling.fldID DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@year", year);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();
                    item.fldDate = Convert.ToDateTime(reader["betaling_date"] == DBNull.Value ? reader["fldDate"] : reader["betaling_date"]).ToShortDateString();
                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    item.fldPayment = reader["fldPayment"].ToString();
                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    decimal fldRestBalance;
                    item.fldPayment = reader["fldPayment"].ToString();
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";


                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = 0;
                        item.fldIndbetalt = item.fldPrice;
                    }
                    else
                    {
                        item.fldPaymentid = Convert.ToInt32(reader["fldPaymentid"].ToString());

                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = fldRestBalance;
                        item.fldIndbetalt = fldBalance;
                    }

                    // NULL-safe id for invoices that have no payment row.
                    item.tblBetalingsid = reader["betalingId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["betalingId"]);


                    bool firstPayment = reader["fldFirstPayment"] == DBNull.Value || Convert.ToBoolean(reader["fldFirstPayment"]);
                    decimal restbetaling;
                    decimal.TryParse(reader["fldRestbetaling"].ToString(), out restbetaling);

                    if (item.fldPaymentid == 4 || item.fldRestBetaling > 0 || item.fldPrice <= 0 || restbetaling > 0 || !firstPayment)
                    {
                        item.visible = Visibility.Hidden;
                    }
                    else
                    {
                        item.visible = Visibility.Visible;
                    }
                    if (firstPayment)
                    {
                        item.fakturaType = "Faktura";
                    }
                    else
                    {
                        item.fakturaType = "Delbetaling";
                    }
                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        /// <summary>
        /// Same row mapping as GetFakturasByYear, for one ISO week. week and year go straight into
        /// FirstDateOfWeekISO8601, so they should be an ISO week-numbering pair such as
        /// ISOWeek.GetWeekOfYear and ISOWeek.GetYear return.
        /// </summary>
        public List<tblFakturaReturn> GetFakturasByWeek(int week, int year)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblPayment.fldId AS fldPaymentid, fldChecked, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb,fldRestbetaling, fldFirstPayment, fldPhone, fldChecked, tblBetaling.fldId AS betalingId FROM tblFaktura LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldid LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid LEFT JOIN tblCustomer ON tblCustomerfldId = tblcustomer.fldId  WHERE (tblFaktura.fldDate BETWEEN cast(@EnteredBeginDate as date) AND cast(@EnteredEndDate as date)) OR (tblBetaling.fldDate BETWEEN cast(@EnteredBeginDate as date) AND cast(@EnteredEndDate as date)) ORDER BY tblBetaling.fldDate DESC, tblFaktura.fldDate DESC, fldFakturaNr DESC, tblBetaling.fldID DESC", CreateConnection()))
            {
                // The Monday of the requested week; adding 6 days gives its Sunday. Both ends are
                // inclusive after the casts in the SQL.
                DateTime firstDay = FirstDateOfWeekISO8601(year, week);
              
                cmd.Parameters.AddWithValue("@EnteredBeginDate", firstDay);
                cmd.Parameters.AddWithValue("@EnteredEndDate", firstDay.AddDays(6));
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();
                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();
                    item.fldDate = Convert.ToDateTime(reader["betaling_date"] == DBNull.Value ? reader["fldDate"] : reader["betaling_date"]).ToShortDateString();
                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    item.fldPayment = reader["fldPayment"].ToString();
                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    decimal fldRestBalance;
                    item.fldPayment = reader["fldPayment"].ToString();
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";


                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = 0;
                        item.fldIndbetalt = item.fldPrice;
                    }
                    else
                    {
                        item.fldPaymentid = Convert.ToInt32(reader["fldPaymentid"].ToString());

                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = fldRestBalance;
                        item.fldIndbetalt = fldBalance;
                    }

                    item.tblBetalingsid = reader["betalingId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["betalingId"]);


                    bool firstPayment = reader["fldFirstPayment"] == DBNull.Value || Convert.ToBoolean(reader["fldFirstPayment"]);
                    decimal restbetaling;
                    decimal.TryParse(reader["fldRestbetaling"].ToString(), out restbetaling);

                    if (item.fldPaymentid == 4 || item.fldRestBetaling > 0 || item.fldPrice <= 0 || restbetaling > 0 || !firstPayment)
                    {
                        item.visible = Visibility.Hidden;
                    }
                    else
                    {
                        item.visible = Visibility.Visible;
                    }
                    if (firstPayment)
                    {
                        item.fakturaType = "Faktura";
                    }
                    else
                    {
                        item.fakturaType = "Delbetaling";
                    }
                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        public List<tblFakturaReturn> SearchFakturaByDateANDPaymentType(DateTime date, int order, bool asc, int payment)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, fldPhone, fldChecked, tblBetaling.fldId AS betalingId " +
                                            " FROM tblFaktura" +
                                            " LEFT JOIN tblPayment ON tblPaymentfldId = tblPayment.fldid" +
                                            " LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid " +
                                            " LEFT JOIN tblCustomer ON tblCustomerfldId = tblcustomer.fldId " +
                                            " WHERE (tblfaktura.fldDate = @date OR tblBetaling.fldDate = @date) " +
                                            " AND tblPayment.fldId = @payment ORDER BY tblBetaling.fldDate DESC, tblFaktura.fldDate DESC, fldFakturaNr DESC, tblBetaling.fldID DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@date", date);
                cmd.Parameters.AddWithValue("@payment", payment);
                SqlDataReader reader = cmd.ExecuteReader();
              
                List<tblFakturaReturn> returnArray = new List<tblFakturaReturn>();

              

                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();

                    DateTime fldDate = Convert.ToDateTime(reader["fldDate"].ToString());
                    DateTime betalingsDate;
                    DateTime.TryParse(reader["betaling_date"].ToString(), out betalingsDate);

                    if (fldDate > betalingsDate)
                    {
                        item.fldDate = fldDate.ToShortDateString();
                    }
                    else
                    {
                        item.fldDate = betalingsDate.ToShortDateString();
                    }

                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";

                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    item.fldIndbetalt = fldBalance;

                    decimal fldRestBalance;
                    item.fldPayment = reader["fldPayment"].ToString();
                    // Unlike the other mappings, the remaining amount is read from the payment row
                    // in both branches. "N/A" only changes the label here.
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";


                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = fldRestBalance;
                    }
                    else
                    {
                        decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                        item.fldRestBetaling = fldRestBalance;
                    }
                    item.fldPhone = reader["fldPhone"].ToString();
                    if (item.fldPhone == "")
                    {
                        item.fldPhone = "N/A";
                    }
                    int betalingId = 0;
                    int.TryParse(reader["betalingId"].ToString(), out betalingId);
                    if (betalingId > 0)
                    {
                        Betaling_factory bFactory = new Betaling_factory();
                        // The displayed name comes from the individual payment row when one
                        // exists, while the filter above used the invoice's payment id.
                        item.fldPayment = bFactory.GetPaymentByBetalingsId(betalingId);
                    }
                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        /// <summary>
        /// Returns plain tblFaktura rows with fldDate between from and to, both ends inclusive,
        /// ordered by id. No joins are made, so each invoice appears once.
        /// </summary>
        public List<tblFaktura> GetFakturasBetween2Dates(DateTime from, DateTime to)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldFile, fldDate, fldPrice, fldId, fldFakturaNr FROM tblFaktura WHERE fldDate >= @from AND fldDate <= @to ORDER BY fldId", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@from", from);
                cmd.Parameters.AddWithValue("@to", to);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblFaktura> returnArray = new List<tblFaktura>();
                while (reader.Read())
                {
                    tblFaktura item = new tblFaktura();
                    item.fldFile = reader["fldFile"].ToString();
                    item.fldDate = Convert.ToDateTime(reader["fldDate"].ToString());
                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturaNr = Convert.ToInt32(reader["fldFakturaNr"]);
                    returnArray.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return returnArray;
            }
        }

        /// <summary>
        /// Returns one customer's invoice and payment rows, newest payment first. The LEFT JOIN
        /// keeps invoices without payments as one row each, and the payment name is taken from the
        /// payment row's fldPayment.
        /// </summary>
        public List<tblFakturaReturn> FakturaByUserID(int id, int sort, bool asc)
        {
            string command = "SELECT fldFile, tblFaktura.fldDate, tblBetaling.fldDate AS betaling_date, fldPrice, tblFaktura.fldId, fldFakturaNr, tblPayment.fldPayment, tblBetaling.fldBeloeb, tblBetaling.fldRestbeloeb, tblBetaling.fldId AS betalingId " +
                             "FROM tblFaktura " +
                             "LEFT JOIN tblBetaling ON tblfaktura.fldid = tblBetaling.tblFakturaid " +
                             " LEFT JOIN tblPayment ON tblBetaling.fldPayment = tblPayment.fldid " +
                             "WHERE tblCustomerfldId = @id ORDER BY tblBetaling.fldDate DESC, tblFaktura.fldFakturanr DESC, tblBetaling.fldRestbeloeb ASC";

            List<tblFakturaReturn> myList = new List<tblFakturaReturn>();
            using (SqlCommand cmd = new SqlCommand(command, CreateConnection()))
            {

                cmd.Parameters.AddWithValue("@id", id);
               
                SqlDataReader reader = cmd.ExecuteReader();
               
                while (reader.Read())
                {
                    tblFakturaReturn item = new tblFakturaReturn();
                    item.fldFile = reader["fldFile"].ToString();

                    // Shows the later of the invoice and payment dates. A missing payment date
                    // parses to DateTime.MinValue, so the invoice date is used.
                    DateTime fldDate = Convert.ToDateTime(reader["fldDate"].ToString());
                    DateTime betalingsDate;
                    DateTime.TryParse(reader["betaling_date"].ToString(), out betalingsDate);

                    if (fldDate > betalingsDate)
                    {
                        item.fldDate = fldDate.ToShortDateString();
                    }
                    else
                    {
                        item.fldDate = betalingsDate.ToShortDateString();
                    }

                    item.fldPrice = Convert.ToDecimal(reader["fldPrice"]);
                    item.fldId = Convert.ToInt32(reader["fldId"]);
                    item.fldFakturanr = "F " + $"{reader["fldFakturaNr"]:00000}";
                    item.fldPayment = reader["fldPayment"].ToString();
                    if (item.fldPayment == "")
                    {
                        item.fldPayment = "N/A";
                    }

                    decimal fldBalance;
                    decimal.TryParse(reader["fldBeloeb"].ToString(), out fldBalance);
                    item.fldIndbetalt = fldBalance;

                    decimal fldRestBalance;
                    decimal.TryParse(reader["fldRestbeloeb"].ToString(), out fldRestBalance);
                    item.fldRestBetaling = fldRestBalance;

                    myList.Add(item);
                }
                reader.Close();
                cmd.Connection.Close();
                return myList;
            }
        }
        /// <summary>
        /// Returns the Monday that starts ISO week weekOfYear of year. It first finds a Thursday
        /// near 1 January, then asks whether that Thursday is already in week 1. If it is, one
        /// fewer week is added; either way it steps forward whole weeks and back 3 days from
        /// Thursday to Monday.
        /// </summary>
        private DateTime FirstDateOfWeekISO8601(int year, int weekOfYear)
        {
            DateTime jan1 = new DateTime(year, 1, 1);
            // DayOfWeek runs from Sunday 0 to Saturday 6 with Thursday 4, so the offset ranges
            // from -2 to 4. The result is the Thursday of the Sunday-to-Saturday week containing 1
            // January. If 1 January is a Friday, the offset is -1 and lands on 31 December of the
            // year before.
            int daysOffset = DayOfWeek.Thursday - jan1.DayOfWeek;
            DateTime firstWeekDay = jan1.AddDays(daysOffset);
            // The week number comes from the current culture's calendar, using Monday-start weeks
            // with the four-day rule.
            var cal = CultureInfo.CurrentCulture.Calendar;
            int firstWeek = cal.GetWeekOfYear(firstWeekDay, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            int weekNum = weekOfYear;
            // If 1 January falls Sunday to Thursday, the Thursday is in week 1, so one week is
            // subtracted. Example: 1 January on a Monday gives Thursday 4 January; week 1 adds 0
            // weeks and subtracts 3 days, giving Monday 1 January. If 1 January is Friday or
            // Saturday, the Thursday lies in the previous year's last week, and weekNum is left as
            // is.
            if (firstWeek <= 1)
            {
                weekNum -= 1;
            }
            // Worked case for a Friday 1 January: the Thursday is 31 December, and week 1 adds 7
            // days and subtracts 3, giving Monday 4 January. Week numbers past the year's last
            // week roll into the next year, since only days are added.
            return firstWeekDay.AddDays(weekNum * 7).AddDays(-3);
        }
    }
}
