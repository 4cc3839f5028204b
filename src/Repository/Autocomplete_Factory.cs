/*
 * Looks up stored autocomplete entries of one type whose text begins with a given string. One
 * method only reports whether any exist, and the other returns them as tblAutocomplete objects.
 * Both methods append % to the text so that it acts as a prefix pattern. Each opens and closes its
 * own connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    public class Autocomplete_Factory : Repo<tblAutocomplete>
    {
        /// <summary>
        /// Returns true if at least one entry of this type starts with tekst, so "ab" is true
        /// whenever "abc" is stored. % or _ inside tekst act as LIKE wildcards.
        /// </summary>
        public bool Checkifexists(string tekst, int type)
        {
            string sql = "SELECT fldId FROM tblAutoComplete WHERE fldText LIKE @tekst AND fldType = @type";

            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@tekst", tekst + "%");
                cmd.Parameters.AddWithValue("@type", type);
                SqlDataReader reader = cmd.ExecuteReader();
                bool read = reader.Read();

                reader.Close();
                cmd.Connection.Close();
                return read;
            }
        }

        /// <summary>
        /// Returns every matching entry. The query has no ORDER BY, so the order is not fixed. An
        /// empty tekst returns all entries of the type.
        /// </summary>
        public List<tblAutocomplete> Search(String tekst, int type)
        {
            string sql = "SELECT fldId, fldText, fldType FROM tblAutoComplete WHERE fldText LIKE @tekst AND fldType = @type";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@tekst", tekst + "%");
                cmd.Parameters.AddWithValue("@type", type);
                SqlDataReader reader = cmd.ExecuteReader();
                List<tblAutocomplete> ret = new List<tblAutocomplete>();
                while (reader.Read())
                {
                    tblAutocomplete autocomplete = new tblAutocomplete();
                    autocomplete.fldId = Convert.ToInt32(reader["fldId"]);
                    autocomplete.fldText = reader["fldText"].ToString();
                    autocomplete.fldType = Convert.ToInt32(reader["fldType"]);
                    ret.Add(autocomplete);
                }

                reader.Close();
                cmd.Connection.Close();
                return ret;
            }
        }
    }
}
