/*
 * Reads one customer's animals, or the animals matching a text search, from SQL Server and turns
 * each result row into a tblAnimal or tblAnimalReturn object. Every query skips animals flagged
 * fldDeleted, and the searches also skip animals whose owner is flagged deleted. The paged methods
 * turn a 1-based page number into an inclusive row_number window. GetCount and
 * SearchAnimalPageCount use the same filters as the list methods, so their totals describe what
 * those methods can return. Each method opens its own connection through CreateConnection and
 * closes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Repository
{
    public class Animal_Factory : Repo<tblAnimal>
    {
        /// <summary>
        /// Passes sqlCon on to the Repo base constructor.
        /// </summary>
        public Animal_Factory(string sqlCon) : base(sqlCon)
        { }
        public Animal_Factory()
        { }

        /// <summary>
        /// Returns every non-deleted animal whose tblCustomerfldId equals id, with all listed
        /// columns mapped. An id with no animals gives an empty list, not null.
        /// </summary>
        public List<tblAnimal> GetAnimalsByUserId(int id)
        {
            string sql = "SELECT * FROM tblAnimal where tblCustomerfldId = @id AND fldDeleted = 0";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                // The reader is drained before anything is closed, because the connection can
                // serve only this one open reader.
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAnimal> ret = new List<tblAnimal>();
                while (reader.Read())
                {
                    tblAnimal animal = new tblAnimal();
                    animal.fldId = Convert.ToInt32(reader["fldId"]);
                    // A NULL text column becomes an empty string through DBNull.ToString, but a
                    // NULL in fldId or fldDeleted makes Convert throw InvalidCastException.
                    animal.fldName = reader["fldName"].ToString();
                    animal.fldType = reader["fldType"].ToString();
                    animal.fldRace = reader["fldRace"].ToString();
                    // The birth date is kept as text and not parsed, so its form is whatever the
                    // reader value's ToString produces.
                    animal.fldBirthDate = reader["fldBirthDate"].ToString();
                    animal.fldAnimalId = reader["fldAnimalId"].ToString();
                    animal.fldEkstra = reader["fldEkstra"].ToString();
                    animal.fldDeleted = Convert.ToBoolean(reader["fldDeleted"]);
                    ret.Add(animal);
                }

                reader.Close();
                // Disposing the command at the end of the using block does not close its
                // connection, so the connection is closed explicitly here.
                cmd.Connection.Close();
                return ret;
            }
        }

        /// <summary>
        /// Returns one page of a customer's non-deleted animals, numbered by fldID in ascending
        /// order.
        /// </summary>
        public List<tblAnimal> GetAnimalsByUserIdWithPaging(int id, int page, int PageSize)
        {
            int low = 1;
            int high = PageSize;

            // Page 1 gives low 0 and high PageSize, and since row_number starts at 1 this yields
            // rows 1 to PageSize. Page 2 with PageSize 10 gives rows 11 to 20, both ends included.
            // Page 0 gives -10 to 0, so no rows come back.
            if (page <= 1)
            {
                low = (page * PageSize) - PageSize;
                high = page * PageSize;
            }
            else
            {
                low = (page * PageSize) - PageSize + 1;
                high = page * PageSize;
            }

            // The window bounds are integers written into the SQL text, while the customer id is
            // passed as a parameter.
            string sql = "SELECT * FROM (select row_number() over(ORDER BY fldID ASC) as row_number, * from tblAnimal where tblCustomerfldId = @id AND fldDeleted = 0) T where row_number BETWEEN " + low + " AND " + high;
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAnimal> ret = new List<tblAnimal>();
                while (reader.Read())
                {
                    // Only fldId and fldName are filled; the other properties keep their default
                    // values.
                    tblAnimal animal = new tblAnimal();
                    animal.fldId = Convert.ToInt32(reader["fldId"]);
                    animal.fldName = reader["fldName"].ToString();
                    ret.Add(animal);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }

        /// <summary>
        /// Counts the customer's non-deleted animals with the same filter as the two list methods
        /// above. COUNT always returns one row, so the fallback 0 at the end is reached only if the
        /// reader yields nothing.
        /// </summary>
        public int GetCount(int id)
        {
            string sql = "SELECT COUNT(fldId) AS count FROM tblAnimal WHERE tblCustomerfldId = @id AND fldDeleted = 0";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    int i = Convert.ToInt32(reader["count"]);
                    reader.Close();
                    cmd.Connection.Close();
                    return i;
                }

                reader.Close();
                cmd.Connection.Close();
            }
            return 0;
        }

        /// <summary>
        /// Unpaged search over the animal's name, race, fldEkstra and fldAnimalId, returning owner
        /// details with each match.
        /// </summary>
        public List<tblAnimalReturn> SearchAnimals(string search)
        {
            // fldOwnerName renames the customer's name so it does not clash with the animal's
            // fldName column. Results come in descending fldId order.
            string sql = "SELECT tblAnimal.fldId, tblCustomerfldId, tblAnimal.fldName, tblCustomer.fldName as fldOwnerName, fldRace, fldAnimalId FROM tblAnimal INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE (tblAnimal.fldName LIKE @search OR fldRace LIKE @search OR fldEkstra Like @search OR fldAnimalId LIKE @search) AND tblAnimal.fldDeleted = 0 AND tblCustomer.fldDeleted = 0 ORDER BY fldId DESC";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                // The term is wrapped in % on both sides, so it matches anywhere inside a column.
                // An empty term matches every non-null value.
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAnimalReturn> ret = new List<tblAnimalReturn>();
                while (reader.Read())
                {
                    tblAnimalReturn animal = new tblAnimalReturn();
                    animal.fldRace = reader["fldRace"].ToString();
                    animal.fldName = reader["fldName"].ToString();
                    animal.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    animal.fldId = Convert.ToInt32(reader["fldId"]);
                    animal.fldAnimalId = reader["fldAnimalId"].ToString();
                    animal.fldCustomerName = reader["fldOwnerName"].ToString();
                    ret.Add(animal);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }

        /// <summary>
        /// Returns how many pages of size pagesize the paged SearchAnimals overload can produce.
        /// Its WHERE clause is the same as that overload's.
        /// </summary>
        public int SearchAnimalPageCount(string search, int pagesize)
        {
            string sql = "SELECT tblAnimal.fldId as count FROM tblAnimal INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE (tblAnimal.fldName LIKE @search OR fldRace LIKE @search OR fldEkstra Like @search OR fldAnimalId LIKE @search) " +
                " AND tblAnimal.fldDeleted = 0 AND tblCustomer.fldDeleted = 0";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader reader = cmd.ExecuteReader();
                int i = 0;
                // Matching rows are counted one at a time on the client; their values are never
                // read.
                while (reader.Read())
                {
                    i++;
                }
                // This is ceiling division. For example, 23 matches with pagesize 10 give 2 full
                // pages, the remainder 3 adds one, and the result is 3. Zero matches give 0, and a
                // pagesize of 0 throws DivideByZeroException.
                int pages = i / pagesize;

                if (i % pagesize > 0)
                {
                    pages++;
                }

                reader.Close();

                cmd.Connection.Close();

                return pages;
            }
        }

        /// <summary>
        /// Paged form of the search, using the same page-to-window arithmetic as
        /// GetAnimalsByUserIdWithPaging. Here rows are numbered by animal name instead of fldId.
        /// </summary>
        public List<tblAnimalReturn> SearchAnimals(string search, int page, int PageSize)
        {
            int low = 1;
            int high = PageSize;

            if (page <= 1)
            {
                low = (page * PageSize) - PageSize;
                high = page * PageSize;
            }
            else
            {
                low = (page * PageSize) - PageSize + 1;
                high = page * PageSize;
            }

            // The filter matches SearchAnimalPageCount, so page n here falls within the page count
            // that method reports.
            string sql = "SELECT * FROM (select row_number() over(ORDER BY tblAnimal.fldName" +
            ") as row_number, tblAnimal.fldId, tblCustomerfldId, tblAnimal.fldName, tblCustomer.fldName as fldOwnerName, fldRace, fldAnimalId FROM tblAnimal INNER JOIN tblCustomer ON tblCustomerfldId = tblCustomer.fldId WHERE (tblAnimal.fldName LIKE @search OR fldRace LIKE @search OR fldEkstra Like @search OR fldAnimalId LIKE @search) AND tblAnimal.fldDeleted = 0 AND tblCustomer.fldDeleted = 0) T where row_number BETWEEN " + low + " AND " + high;
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAnimalReturn> ret = new List<tblAnimalReturn>();
                while (reader.Read())
                {
                    tblAnimalReturn animal = new tblAnimalReturn();
                    animal.fldRace = reader["fldRace"].ToString();
                    animal.fldName = reader["fldName"].ToString();
                    animal.tblCustomerfldId = Convert.ToInt32(reader["tblCustomerfldId"]);
                    animal.fldId = Convert.ToInt32(reader["fldId"]);
                    animal.fldAnimalId = reader["fldAnimalId"].ToString();
                    animal.fldCustomerName = reader["fldOwnerName"].ToString();
                    ret.Add(animal);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }
    }
}
