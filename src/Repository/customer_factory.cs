/*
 * Queries tblCustomer for searching, paging and listing customers, and maps each row onto
 * tblCustomer or tblCustomerReturn objects. Searches wrap the search text in % wildcards and match
 * it against name, address and/or phone with LIKE. Deleted, archived and active customers are told
 * apart by fldDeleted and by fldArchived values 0, below 2 and exactly 2. The paged searches
 * number rows with ROW_NUMBER ordered by name and keep one window of rows. The matching page-count
 * methods count the same filtered rows so a caller can work out how many pages exist. Each method
 * uses its own connection from CreateConnection and closes the reader and the connection before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Repository
{
    public class customer_factory : Repo<tblCustomer>
    {
        /// <summary>
        /// Returns all non-deleted customers whose name, address or phone contains the search text,
        /// sorted as chosen by order and asc.
        /// </summary>
        public List<tblCustomerReturn> SearchCustomers (string search, int order, bool asc)
        {
            // GROUP BY over every selected column collapses rows that are identical in all four
            // columns.
            string sql = "SELECT tblCustomer.fldId, fldName, fldAddress, fldPhone " +
                "FROM tblCustomer " +
                "WHERE fldDeleted = 0 AND (fldName LIKE @search OR fldAddress LIKE @search OR fldPhone LIKE @search) " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress, fldPhone";
            // order 0 sorts by name; any other value sorts by address.
            if (order == 0)
            {
                sql = sql + " ORDER BY fldName";
            }
            else
            {
                sql = sql + " ORDER BY fldAddress";
            }
            if(asc)
            {
                sql = sql + " ASC";
            }
            else
            {
                sql = sql + " DESC";
            }
            // Only the search text is a parameter; the ORDER BY and direction are fixed strings
            // chosen by the branches above.
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                // The search text is wrapped in % for substring matching, so an empty search
                // matches every row whose column is non-null.
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader sdr = cmd.ExecuteReader();
                List<tblCustomerReturn> list = new List<tblCustomerReturn>();
                while (sdr.Read())
                {
                    tblCustomerReturn obj = new tblCustomerReturn();
                    obj.fldId = Convert.ToInt32(sdr["fldId"]);
                    obj.fldName = sdr["fldName"].ToString();
                    obj.fldAddress = sdr["fldAddress"].ToString();
                    obj.fldPhone = sdr["fldPhone"].ToString();

                    list.Add(obj);
                }
                sdr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

        /// <summary>
        /// Same as SearchCustomers, but the filter ignores the address. Sorting by address is still
        /// possible with a non-zero order.
        /// </summary>
        public List<tblCustomerReturn> SearchCustomersByPhoneANDName(string search, int order, bool asc)
        {
            string sql = "SELECT tblCustomer.fldId, fldName, fldAddress, fldPhone " +
                "FROM tblCustomer " +
                "WHERE fldDeleted = 0 AND (fldName LIKE @search OR fldPhone LIKE @search) " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress, fldPhone";
            if (order == 0)
            {
                sql = sql + " ORDER BY fldName";
            }
            else
            {
                sql = sql + " ORDER BY fldAddress";
            }
            if (asc)
            {
                sql = sql + " ASC";
            }
            else
            {
                sql = sql + " DESC";
            }
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader sdr = cmd.ExecuteReader();
                List<tblCustomerReturn> list = new List<tblCustomerReturn>();
                while (sdr.Read())
                {
                    tblCustomerReturn obj = new tblCustomerReturn();
                    obj.fldId = Convert.ToInt32(sdr["fldId"]);
                    obj.fldName = sdr["fldName"].ToString();
                    obj.fldAddress = sdr["fldAddress"].ToString();
                    obj.fldPhone = sdr["fldPhone"].ToString();

                    list.Add(obj);
                }
                sdr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

        /// <summary>
        /// Returns one page of deleted customers (fldDeleted = 1) matching the search, numbered by
        /// name.
        /// </summary>
        public List<tblCustomerReturn> SearchDeletedCustomers(string search, int page , int PageSize)
        {
            int startRow = 1;
            int endRow = PageSize;
            // ROW_NUMBER starts at 1, so for page 1 with PageSize 10 the window BETWEEN 0 AND 10
            // yields rows 1 to 10. Page 2 gives 11 to 20, and page 0 gives -10 to 0, which returns
            // nothing.
            if (page <= 1)
            {
                startRow = (page * PageSize) - PageSize;
                endRow = (page * PageSize);
            }
            else
            {
                startRow = (page * PageSize) - PageSize + 1;
                endRow = page * PageSize;
            }
            string sql = "SELECT * FROM (select row_number() over(ORDER BY fldName";
            // BETWEEN is inclusive at both ends. The integer bounds are concatenated into the SQL
            // text, while the search stays a parameter.
            sql = sql + ") as row_number, tblCustomer.fldId, fldName, fldAddress, fldPhone " + "FROM tblCustomer " + "WHERE fldDeleted = 1 AND (fldName LIKE @search OR fldAddress LIKE @search OR fldPhone LIKE @search) " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress, fldPhone) T where row_number BETWEEN " + startRow + " AND " + endRow;
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader sdr = cmd.ExecuteReader();
                List<tblCustomerReturn> list = new List<tblCustomerReturn>();
                while (sdr.Read())
                {
                    tblCustomerReturn obj = new tblCustomerReturn();
                    obj.fldId = Convert.ToInt32(sdr["fldId"]);
                    obj.fldName = sdr["fldName"].ToString();
                    obj.fldAddress = sdr["fldAddress"].ToString();
                    obj.fldPhone = sdr["fldPhone"].ToString();

                    list.Add(obj);
                }
                sdr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

        /// <summary>
        /// Returns how many pages of pagesize rows the deleted-customer search fills, using the
        /// same WHERE clause as SearchDeletedCustomers.
        /// </summary>
        public int SeachDeletedCustomersPageCount(string search, int pagesize)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT tblCustomer.fldId as count " +
                "FROM tblCustomer " +
                "WHERE fldDeleted = 1 AND (fldName LIKE @search OR fldAddress LIKE @search OR fldPhone LIKE @search) " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader sdr = cmd.ExecuteReader();
                // The rows are counted by reading them one by one; the "count" column value itself
                // is never read.
                int i = 0;
                while (sdr.Read())
                {
                    i = i + 1;
                }
                // Rounds up, e.g. 23 rows with pagesize 10 gives 2 remainder 3, so 3 pages. A
                // pagesize of 0 throws DivideByZeroException.
                int returnvalue = i / pagesize;
                if (i % pagesize > 0)
                {
                    returnvalue = returnvalue + 1;
                }
                sdr.Close();
                cmd.Connection.Close();
                return returnvalue;
            }
        }

        /// <summary>
        /// Page count for SearchCustomers2. The archived flag picks fldArchived = 2, otherwise
        /// fldArchived &lt; 2, matching the filter used there so the counts line up with the pages.
        /// </summary>
        public int SeachCustomers2PageCount(string search, int pagesize, bool archived)
        {
            string sqlQ = "SELECT tblCustomer.fldId as count " +
                "FROM tblCustomer " +
                "WHERE fldDeleted = 0 AND fldArchived < 2 AND (fldName LIKE @search OR fldAddress LIKE @search OR fldPhone LIKE @search) " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress";
            if (archived)
            {
                sqlQ = "SELECT tblCustomer.fldId as count " +
                "FROM tblCustomer " +
                "WHERE fldDeleted = 0 AND fldArchived = 2 AND (fldName LIKE @search OR fldAddress LIKE @search OR fldPhone LIKE @search) " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress";
            }
            using (SqlCommand cmd = new SqlCommand(sqlQ, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader sdr = cmd.ExecuteReader();
                int i = 0;
                while (sdr.Read())
                {
                    i = i + 1;
                }
                int returnvalue = i / pagesize;
                if (i % pagesize > 0)
                {
                    returnvalue = returnvalue + 1;
                }
                sdr.Close();
                cmd.Connection.Close();
                return returnvalue;
            }
        }

        /// <summary>
        /// Returns one page of non-deleted customers matching the search, either archived
        /// (fldArchived = 2) or the rest (fldArchived &lt; 2). The window is computed as in
        /// SearchDeletedCustomers.
        /// </summary>
        public List<tblCustomerReturn> SearchCustomers2(string search, int page, int PageSize, bool archived)
        {
            int startRow = 1;
            int endRow = PageSize;
            if (page <= 1)
            {
                startRow = (page * PageSize) - PageSize;
                endRow = (page * PageSize);
            }
            else
            {
                startRow = (page * PageSize) - PageSize + 1;
                endRow = page * PageSize;
            }
            string sql = "SELECT * FROM (select row_number() over(ORDER BY fldName";
            // Both branches build the same query and differ only in the fldArchived condition.
            if (archived)
            { sql = sql + ") as row_number, tblCustomer.fldId, fldName, fldAddress, fldPhone " + "FROM tblCustomer " + "WHERE fldDeleted = 0 AND fldArchived = 2 AND (fldName LIKE @search OR fldAddress LIKE @search OR fldPhone LIKE @search) " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress, fldPhone) T where row_number BETWEEN " + startRow + " AND " + endRow; }
            else
            { sql = sql + ") as row_number, tblCustomer.fldId, fldName, fldAddress, fldPhone " + "FROM tblCustomer " + "WHERE fldDeleted = 0 AND fldArchived < 2 AND (fldName LIKE @search OR fldAddress LIKE @search OR fldPhone LIKE @search) " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress, fldPhone) T where row_number BETWEEN " + startRow + " AND " + endRow; }
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader sdr = cmd.ExecuteReader();
                List<tblCustomerReturn> list = new List<tblCustomerReturn>();
                while (sdr.Read())
                {
                    tblCustomerReturn obj = new tblCustomerReturn();
                    obj.fldId = Convert.ToInt32(sdr["fldId"]);
                    obj.fldName = sdr["fldName"].ToString();
                    obj.fldAddress = sdr["fldAddress"].ToString();
                    obj.fldPhone = sdr["fldPhone"].ToString();

                    list.Add(obj);
                }
                sdr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

        /// <summary>
        /// Finds a non-deleted customer whose phone contains the given text, joining tblPhone on
        /// the customer id.
        /// </summary>
        public tblCustomer SearchCustomerByPHone(string phone)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT tblCustomer.fldId, fldName, fldAddress " +
                "FROM tblCustomer " +
                "INNER JOIN tblPhone ON tblCustomer.fldId = tblCustomerfldID " +
                "WHERE fldDeleted = 0 AND fldPhone LIKE @search " +
                "GROUP BY tblCustomer.fldId, fldName, fldAddress", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + phone + "%");
                SqlDataReader sdr = cmd.ExecuteReader();
                tblCustomer returncustomer = new tblCustomer();
                // fldId 0 is what the caller gets when no customer matches.
                returncustomer.fldId = 0;
                // Only the first row is read. With no ORDER BY, which of several matches comes
                // first is not fixed by the query.
                if (sdr.Read())
                {
                    returncustomer.fldId = Convert.ToInt32(sdr["fldId"]);
                    returncustomer.fldName = sdr["fldName"].ToString();
                    returncustomer.fldAddress = sdr["fldAddress"].ToString();
                }
                sdr.Close();
                cmd.Connection.Close();
                return returncustomer;
            }
        }

        /// <summary>
        /// Returns every customer that is neither deleted nor archived (fldArchived = 0), with all
        /// stored columns. It is not filtered or paged.
        /// </summary>
        public List<tblCustomer> GetAll()
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId, fldName, fldAddress, fldEmail, fldOffline, fldExtra, fldPhone, fldDeleted, fldArchived FROM tblCustomer WHERE fldDeleted = 0 AND fldArchived = 0", CreateConnection()))
            {

                SqlDataReader sdr = cmd.ExecuteReader();
                List<tblCustomer> list = new List<tblCustomer>();
                while (sdr.Read())
                {
                    tblCustomer obj = new tblCustomer();
                    obj.fldId = Convert.ToInt32(sdr["fldId"]);
                    obj.fldName = sdr["fldName"].ToString();
                    obj.fldAddress = sdr["fldAddress"].ToString();
                    obj.fldEmail = sdr["fldEmail"].ToString();
                    // Convert.ToBoolean turns the flag column value into a bool; a DBNull value
                    // here would throw.
                    obj.fldOffline = Convert.ToBoolean(sdr["fldOffline"]);
                    obj.fldExtra = sdr["fldExtra"].ToString();
                    obj.fldPhone = sdr["fldPhone"].ToString();
                    obj.fldDeleted = Convert.ToBoolean(sdr["fldDeleted"]);
                    obj.fldArchived = Convert.ToInt32(sdr["fldArchived"]);

                    list.Add(obj);
                }

                sdr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

    }
}
