/*
 * Generic data access in which T's class name is the table and T's writable property names are
 * both the column names and the SQL parameter names. Every method gets the single connection field
 * through CreateConnection, which closes it if it is open and reopens it. The method then runs one
 * command and closes the connection, so two calls on one instance cannot overlap. Mapper<T> turns
 * result rows into T. The paging methods fetch row_number windows and build HTML link strings from
 * a COUNT of the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Repository
{
    public class Repo<T> where T : new()
    {
        /// <summary>
        /// The name of T, set by both constructors and concatenated directly into every generated
        /// SQL string.
        /// </summary>
        private string table;
        /// <summary>
        /// Uses the CLINIC_DB environment variable when it is set, otherwise the built-in
        /// connection string.
        /// </summary>
        private SqlConnection _Con = new SqlConnection(Environment.GetEnvironmentVariable("CLINIC_DB") ?? "Data Source=sql.example;Initial Catalog=clinic_db;Persist Security Info=True;User ID=app_user;Password=<password>");

        public Repo()
        {
            table = typeof(T).Name;
        }
        /// <summary>
        /// The field initializer still runs first, so a default SqlConnection is created and then
        /// replaced here.
        /// </summary>
        public Repo(string sqlCon)
        {
            _Con = new SqlConnection(sqlCon);
            table = typeof(T).Name;
        }
        /// <summary>
        /// Maps the row through Mapper&lt;T&gt;. If no row has this fldId, it returns new T() with
        /// default values, not null.
        /// </summary>
        public T Get(int ID)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT * FROM " + table + " WHERE fldId=@fldId", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@fldId", ID);

                Mapper<T> mapper = new Mapper<T>();
                SqlDataReader dr = cmd.ExecuteReader();

                T pro = new T();
                if (dr.Read())
                {
                    pro = mapper.Map(dr);
                }

                dr.Close();

                cmd.Connection.Close();
                return pro;
            }
        }
        /// <summary>
        /// Returns the highest fldFakturaNr plus one, for example 41 becomes 42, or 0 when the
        /// table is empty. It only works for tables that have that column.
        /// </summary>
        public int getnewid()
        {
            using (SqlCommand cmd = new SqlCommand("SELECT TOP(1) fldFakturaNr FROM " + table + " ORDER BY fldFakturaNr DESC", CreateConnection()))
            {

                SqlDataReader dr = cmd.ExecuteReader();
                int id = 0;
                if (dr.Read())
                {
                    id = Convert.ToInt32(dr["fldFakturaNr"].ToString()) + 1;
                }
                dr.Close();
                cmd.Connection.Close();
                return id;
            }

        }

        public List<T> GetAll()
        {
            using (SqlCommand cmd = new SqlCommand("SELECT * FROM " + table, CreateConnection()))
            {
                Mapper<T> mapper = new Mapper<T>();
                // MapList closes the reader itself, so only the connection is closed here.
                List<T> tList = mapper.MapList(cmd.ExecuteReader());
                cmd.Connection.Close();
                return tList;
            }
        }

        /// <summary>
        /// Turns a 1-based page into an inclusive row_number range. Page 1 with size 10 gives 0 to
        /// 10, which covers rows 1 to 10 because row_number starts at 1. Page 3 gives 21 to 30.
        /// Page 0 gives -10 to 0, which returns no rows.
        /// </summary>
        public List<T> GetPagedData(int page, int PageSize)
        {

            int itemFrom = 1;
            int itemTo = PageSize;

            if (page <= 1)
            {
                itemFrom = (page * PageSize) - PageSize;
                itemTo = (page * PageSize);
            }

            else

            {
                itemFrom = (page * PageSize) - PageSize + 1;
                itemTo = (page * PageSize);
            }
            return GetDataPaging(itemFrom, itemTo);
        }

        /// <summary>
        /// A page of 0 is treated as page 1. limit chooses the windowed link list, and
        /// "&lt;br/&gt;" is appended to either result.
        /// </summary>
        public string GetNavigation(int cPage, int PageSize, string curFile, bool limit)
        {
            int _Cpage;
            if (cPage == 0)
            {
                _Cpage = 1;
            }
            else
            {
                _Cpage = cPage;
            }

            if (limit)
            {
                return GetPagingLinkswithlimit(_Cpage, PageSize, curFile) + "<br/>";
            }
            return GetPagingLinks(_Cpage, PageSize, curFile) + "<br/>";
        }
        /// <summary>
        /// Returns "" when all rows fit on one page. Otherwise it builds Previous, one link or span
        /// per page, and Next.
        /// </summary>
        private string GetPagingLinks(int cPage, int PageSize, string _curFile)
        {
            SqlCommand cmd = new SqlCommand("select COUNT(fldId) AS antal from " + table, CreateConnection());
            SqlDataReader dr = cmd.ExecuteReader();
            int antalposter = 0;
            if (dr.Read())
            {
                antalposter = int.Parse(dr["antal"].ToString());

            }


            cmd.Connection.Close();

            if (antalposter > PageSize)
            {
                int antalsider;
                // Rounds the page count up, so 25 rows at size 10 gives 3 pages and 20 rows gives
                // 2.
                if (antalposter % PageSize == 0)
                {
                    antalsider = antalposter / PageSize;
                }
                else
                {
                    antalsider = (antalposter / PageSize) + 1;

                }
                int i;

                string ud = "";
                string q = "?page=";
                // If the URL already has a query string, the page number is appended with &
                // instead of ?.
                if (_curFile.Contains('?'))
                {
                    q = "&page=";
                }
                if (cPage > 1)
                {
                    ud = ud + "<a href=" + _curFile + q + (cPage - 1) + " class=\"prevLink\">Previous</a> &nbsp;&nbsp;&nbsp;";
                }
                for (i = 1; i < antalsider + 1; i++)
                {
                    if (cPage == i)
                    {
                        ud = ud + "<span class=\"activLink\">" + i + "</span> &nbsp;&nbsp;&nbsp;";
                    }
                    else
                    {
                        ud = ud + "<a href=" + _curFile + q + i + " class=\"numberLinks\">" + i + "</a> &nbsp;&nbsp;&nbsp;";
                    }
                }
                if (cPage < antalsider)
                {
                    ud = ud + "<a href=" + _curFile + q + (cPage + 1) + " class=\"nextLink\">Next</a> &nbsp;&nbsp;&nbsp;";
                }

                return ud;
            }


            return "";
        }
        /// <summary>
        /// Builds the same links as GetPagingLinks but shows a window of about five pages, plus
        /// First and Last jumps.
        /// </summary>
        private string GetPagingLinkswithlimit(int cPage, int PageSize, string _curFile)
        {
            SqlCommand cmd = new SqlCommand("select COUNT(fldID) AS antal from " + table, CreateConnection());
            SqlDataReader dr = cmd.ExecuteReader();
            int antalposter = 0;
            if (dr.Read())
            {
                antalposter = int.Parse(dr["antal"].ToString());

            }


            cmd.Connection.Close();

            if (antalposter > PageSize)
            {
                int antalsider;
                if (antalposter % PageSize == 0)
                {
                    antalsider = antalposter / PageSize;
                }
                else
                {
                    antalsider = (antalposter / PageSize) + 1;

                }
                int i;

                string ud = "";
                string q = "?page=";

                if (_curFile.Contains('?'))
                {
                    q = "&page=";
                }
                if (cPage > 1)
                {
                    // First is added only from page 3 on, because on page 2 the Previous link
                    // already points to page 1.
                    if (cPage > 2)
                    {
                        ud = ud + "<a href=" + _curFile + q + 1 + " class=\"prevLink\">First</a> &nbsp;&nbsp;&nbsp;";
                    }
                    ud = ud + "<a href=" + _curFile + q + (cPage - 1) + " class=\"prevLink\">Previous</a> &nbsp;&nbsp;&nbsp;";
                }
                // The window starts at one page before the current page and ends three pages after
                // it, clamped to 1 and to the page count.
                int from = cPage - 1;
                int to = cPage + 3;
                if (from < 1)
                {
                    from = 1;
                }
                if (to > antalsider)
                {
                    to = antalsider;
                }
                // Widens a clipped window to five pages. With 10 pages and cPage 1, the window
                // 1..4 grows to 1..5. With cPage 10, the window 9..10 shifts back to 6..10. With
                // cPage 5, it stays 4..8.
                if ((to - from) < 5)
                {
                    while (to < from + 4 && to < antalsider)
                    {
                        to++;
                    }
                }
                if ((to - from) < 5)
                {
                    while (from > to - 4 && from > 1)
                    {
                        from--;
                    }
                }
                for (i = from; i < to + 1; i++)
                {
                    if (cPage == i)
                    {
                        ud = ud + "<span class=\"activLink\">" + i + "</span> &nbsp;&nbsp;&nbsp;";
                    }
                    else
                    {
                        ud = ud + "<a href=" + _curFile + q + i + " class=\"numberLinks\">" + i + "</a> &nbsp;&nbsp;&nbsp;";
                    }
                }

                if (cPage < antalsider)
                {
                    ud = ud + "<a href=" + _curFile + q + (cPage + 1) + " class=\"nextLink\">Next</a> &nbsp;&nbsp;&nbsp;";

                    // Last is shown only when the last page is more than three pages ahead, since
                    // otherwise it already sits in the window.
                    if (cPage < antalsider - 3)
                    {
                        ud = ud + "<a href=" + _curFile + q + antalsider + " class=\"nextLink\">Last</a> &nbsp;&nbsp;&nbsp;";
                    }
                }

                return ud;
            }


            return "";
        }

        private List<T> GetDataPaging(int itemFrom, int itemTo)
        {
            Mapper<T> mapper = new Mapper<T>();

            // Numbers the rows by fldID ascending. BETWEEN is inclusive, so both ends of the range
            // are returned.
            using (SqlCommand cmd = new SqlCommand("Select * from (select row_number() over(ORDER BY fldID ASC) as row_number, * from " + table + ") T where row_number BETWEEN " + itemFrom + " AND " + itemTo, CreateConnection()))
            {
                List<T> tList = mapper.MapList(cmd.ExecuteReader());
                cmd.Connection.Close();
                return tList;
            }
        }

        /// <summary>
        /// Removes the row physically; it does not set the fldDeleted flags that the search queries
        /// check.
        /// </summary>
        public void Delete(int ID)
        {
            using (SqlCommand cmd = new SqlCommand("DELETE FROM " + table + " WHERE fldId=@fldId", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("fldId", ID);

                cmd.ExecuteNonQuery();

                cmd.Connection.Close();
            }
        }

        public int Insert(T pro)
        {
            var paramPair = CreateParam();

            string fieldsName = "";
            string fieldsValue = "";

            foreach (var item in paramPair)
            {
                if (item.Key == "fldId")
                {
                    continue;
                }
                fieldsName += item.Key + ", ";
                fieldsValue += "@" + item.Value + ", ";
            }
            // Strips the trailing ", ". If fldId is T's only writable property, the strings stay
            // empty and Substring throws.
            fieldsName = fieldsName.Substring(0, fieldsName.Length - 2);
            fieldsValue = fieldsValue.Substring(0, fieldsValue.Length - 2);

            using (SqlCommand cmd = new SqlCommand("INSERT INTO " + table + " (" + fieldsName + ") VALUES(" + fieldsValue + ") SELECT CAST(scope_identity() AS int);", CreateConnection()))
            {
                foreach (var property in pro.GetType().GetProperties().Where(p => p.CanWrite))
                {
                    if (property.Name == "fldId")
                    {
                        continue;
                    }
                    // Null property values are sent as DBNull so the column is stored as NULL.
                    cmd.Parameters.AddWithValue(property.Name, pro.GetType().GetProperty(property.Name).GetValue(pro, null) ?? DBNull.Value);
                }

                int id = Convert.ToInt32(cmd.ExecuteScalar());
                cmd.Connection.Close();
                return id;
            }
        }

        public void Update(T pro)
        {
            var paramPair = CreateParam();

            string fieldandparam = "";

            foreach (var item in paramPair)
            {
                if (item.Key == "fldId")
                {
                    continue;
                }
                fieldandparam += item.Key + "=@" + item.Value + ", ";
            }

            // Strips the trailing ", ". This throws in the same way as Insert when fldId is the
            // only writable property.
            fieldandparam = fieldandparam.Substring(0, fieldandparam.Length - 2);

            using (SqlCommand cmd = new SqlCommand("UPDATE " + table + " SET " + fieldandparam + " WHERE fldId=@fldId", CreateConnection()))
            {

                foreach (var property in pro.GetType().GetProperties().Where(p => p.CanWrite))
                {



                    cmd.Parameters.AddWithValue(property.Name, pro.GetType().GetProperty(property.Name).GetValue(pro, null) ?? DBNull.Value);
                }

                cmd.ExecuteNonQuery();

                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Key and value are both the property name, used as the column name and as the parameter
        /// name.
        /// </summary>
        private Dictionary<string, string> CreateParam()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                list.Add(property.Name, property.Name);
            }
            return list;
        }

        protected SqlConnection CreateConnection()
        {
            if (_Con.State != ConnectionState.Closed)
            {
                // A call that failed before its Close left the connection (and its reader) open.
                _Con.Close();
            }
            // Returns the shared field rather than a new connection. Callers release it through
            // cmd.Connection.Close().
            _Con.Open();
            return _Con;
        }

    }
}
