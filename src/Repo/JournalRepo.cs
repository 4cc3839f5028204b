/*
 * Reads journal entries through hand-written SQL on the connection that Repo.CreateConnection
 * opens. Each method binds its input as a parameter, copies the selected columns into new objects
 * and closes the reader and the connection before returning. Two methods look up entries by animal
 * id. The two search methods join journal, animal and customer, skip rows flagged deleted, and
 * return entries newest first.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    public class journalFactory : Repo<tblJournal>
    {
        /// <summary>
        /// Passes the connection string to Repo, which replaces the default connection with it.
        /// </summary>
        public journalFactory(string sqlCon) : base(sqlCon)
        {
        }
        /// <summary>
        /// Keeps Repo's default connection, taken from the CLINIC_DB environment variable or the
        /// built-in string.
        /// </summary>
        public journalFactory()
        {
        }

        /// <summary>
        /// Returns every entry for the animal, newest date first, or an empty list when there are
        /// none.
        /// </summary>
        public List<tblJournal> GetJournalsByAnimalId(int id)
        {
            using(SqlCommand cmd = new SqlCommand("SELECT fldId, fldDate, fldTekst FROM tblJournal WHERE tblAnimalfldId = @id ORDER BY fldDate DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader dr = cmd.ExecuteReader();

                List<tblJournal> list = new List<tblJournal>();
                while (dr.Read())
                {
                    tblJournal journal = new tblJournal();

                    // Convert.ToDateTime throws if fldDate is DBNull, so a null date aborts the
                    // whole call.
                    journal.fldDate = Convert.ToDateTime(dr["fldDate"]);
                    journal.fldTekst = dr["fldTekst"].ToString();
                    journal.fldId = Convert.ToInt32(dr["fldId"]);

                    list.Add(journal);
                }

                dr.Close();
                // This is Repo's shared connection; it must be closed here because the next
                // CreateConnection call opens it again.
                cmd.Connection.Close();
                return list;
            }
        }

        /// <summary>
        /// When the animal has no entries, this returns a new tblJournal with default values rather
        /// than null. fldId is not selected, so it always stays 0.
        /// </summary>
        public tblJournal GetNewestJournalByAnimalId(int id)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT TOP 1 fldDate, fldTekst FROM tblJournal WHERE tblAnimalfldId = @id ORDER BY fldDate DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader dr = cmd.ExecuteReader();

                tblJournal journal = new tblJournal();
                if(dr.Read())
                {
                    journal.fldDate = Convert.ToDateTime(dr["fldDate"]);
                    journal.fldTekst = dr["fldTekst"].ToString();
                }

                dr.Close();
                cmd.Connection.Close();
                return journal;
            }
        }

        /// <summary>
        /// The search text is wrapped in % signs, so "rex" becomes "%rex%" and matches any of the
        /// listed columns containing it, such as "Rexy". An empty string gives "%%", which matches
        /// every non-null value. A % or _ typed by the user acts as a LIKE wildcard.
        /// </summary>
        public List<tblJournalReturn> SearchJournals(string search)
        {
            using (SqlCommand cmd = new SqlCommand(
                "SELECT tblCustomer.fldId, fldDate, fldTekst, tblAnimal.fldName AS fldAnimalName, tblCustomer.fldName as fldOwnerName FROM tblJournal " +
                "INNER JOIN tblAnimal " +
                "ON tblAnimalfldId = tblAnimal.fldId " +
                "INNER JOIN tblCustomer " +
                "ON tblCustomerfldId = tblCustomer.fldId " +
                "WHERE tblCustomer.fldDeleted = 0 " +
                "AND tblAnimal.fldDeleted = 0 " +
                "AND (fldTekst LIKE @search OR tblAnimal.fldName LIKE @search OR fldRace LIKE @search OR fldType LIKE @search " +
                "OR fldEkstra Like @search OR fldAnimalId LIKE @search OR fldBirthDate LIKE @search) ORDER BY fldDate DESC",
                CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader dr = cmd.ExecuteReader();

                List<tblJournalReturn> list = new List<tblJournalReturn>();
                while (dr.Read())
                {
                    tblJournalReturn journal = new tblJournalReturn();

                    journal.fldDate = Convert.ToDateTime(dr["fldDate"]);
                    journal.fldTekst = dr["fldTekst"].ToString();
                    journal.fldAnimalName = dr["fldAnimalName"].ToString();
                    journal.fldOwnerName = dr["fldOwnerName"].ToString();
                    // fldId is filled from tblCustomer.fldId, the owner's id, not the journal
                    // row's id.
                    journal.fldId = Convert.ToInt32(dr["fldId"]);

                    list.Add(journal);
                }

                dr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

        /// <summary>
        /// Runs the same SQL and row mapping as SearchJournals, so both return the same list for
        /// the same input.
        /// </summary>
        public List<tblJournalReturn> SearchAnimals(string search)
        {
            using (SqlCommand cmd = new SqlCommand(
                "SELECT tblCustomer.fldId, fldDate, fldTekst, tblAnimal.fldName AS fldAnimalName, tblCustomer.fldName as fldOwnerName FROM tblJournal " +
                "INNER JOIN tblAnimal " +
                "ON tblAnimalfldId = tblAnimal.fldId " +
                "INNER JOIN tblCustomer " +
                "ON tblCustomerfldId = tblCustomer.fldId " +
                "WHERE tblCustomer.fldDeleted = 0 " +
                "AND tblAnimal.fldDeleted = 0 " +
                "AND (fldTekst LIKE @search OR tblAnimal.fldName LIKE @search OR fldRace LIKE @search OR fldType LIKE @search " +
                "OR fldEkstra Like @search OR fldAnimalId LIKE @search OR fldBirthDate LIKE @search) ORDER BY fldDate DESC",
                CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");
                SqlDataReader dr = cmd.ExecuteReader();

                List<tblJournalReturn> list = new List<tblJournalReturn>();
                while (dr.Read())
                {
                    tblJournalReturn journal = new tblJournalReturn();

                    journal.fldDate = Convert.ToDateTime(dr["fldDate"]);
                    journal.fldTekst = dr["fldTekst"].ToString();
                    journal.fldAnimalName = dr["fldAnimalName"].ToString();
                    journal.fldOwnerName = dr["fldOwnerName"].ToString();
                    journal.fldId = Convert.ToInt32(dr["fldId"]);

                    list.Add(journal);
                }

                dr.Close();
                cmd.Connection.Close();
                return list;
            }
        }

    }
}
