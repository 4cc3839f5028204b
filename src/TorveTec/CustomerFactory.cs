/*
 * Finds customers whose name, postal city or phone contains a search text, and returns either one
 * full list or a single page. It can also work out how many pages a search yields. The page count
 * and the paged search use the same WHERE clause, and the paged query numbers rows in name order.
 * Page numbers based on SeachCustomersPageCount therefore line up with what
 * SearchCustomers(search, page, PageSize) returns. Each method gets its own connection through
 * CreateConnection and closes the reader, then the connection, before returning.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    //---------------------------------------
    // Customer repo class specific methods
    //---------------------------------------
    public class CustomerFactory : Repo <tblCustomer>
    {
        //-------------------------------
        // Get the customers by search
        //-------------------------------
        public List<tblCustomer> SearchCustomers(string search)
        {
            string sqlQuery = "SELECT fldId, fldName, fldPostalCity, fldPhone, fldAddress FROM tblCustomer " +
                " WHERE fldName LIKE @search OR fldPostalCity LIKE @search OR fldPhone LIKE @search ORDER BY fldName";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                // The text is wrapped as %text% to match anywhere in the column. A % or _ inside
                // the search also acts as a wildcard. An empty or null search becomes %%, which
                // matches every row where at least one of the three columns is not NULL.
                command.Parameters.AddWithValue("@search", '%' + search + '%');

                SqlDataReader reader = command.ExecuteReader();

                List<tblCustomer> tblCustomers = new List<tblCustomer>();
                while (reader.Read())
                {
                    tblCustomer tblCustomer = new tblCustomer();
                    tblCustomer.fldId = Convert.ToInt32(reader["fldId"]);
                    tblCustomer.fldName = reader["fldName"].ToString();
                    tblCustomer.fldPostalCity = reader["fldPostalCity"].ToString();
                    tblCustomer.fldPhone = reader["fldPhone"].ToString();
                    tblCustomer.fldAddress = reader["fldAddress"].ToString();
                    tblCustomers.Add(tblCustomer);
                }
                reader.Close();
                command.Connection.Close();
                return tblCustomers;
            }
        }
        //-------------------
        // Get search page count
        //-------------------
        public int SeachCustomersPageCount(string search, int pagesize)
        {
            // Only ids are fetched, and the matches are counted one by one in the loop below. The
            // ORDER BY has no effect on that count.
            string sqlQuery = "SELECT fldId as COUNT FROM tblCustomer WHERE fldName LIKE @search OR fldPostalCity LIKE @search OR fldPhone " +
                "LIKE @search ORDER BY fldName";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@search", '%' + search + '%');

                SqlDataReader reader = command.ExecuteReader();

                int count = 0;

                while (reader.Read())
                {
                    count++;
                }

                // Pages are rounded up. 25 matches with pagesize 10 give 25 / 10 = 2, and the
                // remainder 5 adds one, making 3. 0 matches give 0 pages, and a pagesize of 0
                // throws DivideByZeroException.
                int pagecount = (count / pagesize);

                if (count % pagesize > 0)
                {
                    pagecount++;
                }

                reader.Close();
                command.Connection.Close();

                return pagecount;
            }
        }
        //---------------------------------
        // Search customers with paging
        //---------------------------------
        public List<tblCustomer> SearchCustomers(string search, int page, int PageSize)
        {
            int start = 1;
            int slut = PageSize;

            // Turns the 1-based page into an inclusive row_number range. Page 1 with PageSize 10
            // gives 0..10, which returns rows 1 to 10 because row_number starts at 1, and page 2
            // gives 11..20. Page 0 or below gives a range ending at or below 0, so no rows come
            // back.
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
            orderBy = "fldName";

            string sqlQuery = "SELECT * FROM (select row_number() over(";
            sqlQuery += "ORDER BY " + orderBy;
            // row_number is assigned after the WHERE filter, so the numbering covers matching
            // customers only. start and slut are ints formatted into the text, while the search
            // stays a parameter.
            sqlQuery += ") as row_number, fldId, fldName, fldPostalCity, fldPhone, fldAddress FROM tblCustomer " +
                "WHERE fldName LIKE @search OR fldPostalCity LIKE @search OR fldPhone LIKE @search) T where row_number BETWEEN " + start + " AND " + slut;
      
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@search", '%' + search + '%');

                SqlDataReader reader = command.ExecuteReader();

                List<tblCustomer> tblCustomers = new List<tblCustomer>();
                while (reader.Read())
                {
                    tblCustomer tblCustomer = new tblCustomer();
                    tblCustomer.fldId = Convert.ToInt32(reader["fldId"]);
                    tblCustomer.fldName = reader["fldName"].ToString();
                    tblCustomer.fldPostalCity = reader["fldPostalCity"].ToString();
                    tblCustomer.fldPhone = reader["fldPhone"].ToString();
                    tblCustomer.fldAddress = reader["fldAddress"].ToString();
                    tblCustomers.Add(tblCustomer);
                }
                reader.Close();
                command.Connection.Close();
                return tblCustomers;
            }
        }
    }
}
