/*
 * Reads version rows and their change lists, each method opening a connection via CreateConnection
 * and closing reader and connection before returning. The newest version is picked by sorting
 * fldVersion descending in SQL, while GetAll sorts by fldId, so the two orders need not agree.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    public class VersionFactory : Repo<tblVersion>
    {
        public tblVersion GetNewestVersion()
        {
            // TOP 1 with descending fldVersion keeps only the highest value by the column's own
            // SQL sort order.
            using (SqlCommand cmd = new SqlCommand("SELECT TOP 1 fldId, fldVersion, fldSize FROM tblVersion ORDER BY fldVersion DESC", CreateConnection()))
            {
                var Reader = cmd.ExecuteReader();

                // With an empty table the caller gets this default object: fldId 0, fldVersion
                // null, fldSize 0.
                var version = new tblVersion();

                if (Reader.Read())
                {
                    version.fldId = Convert.ToInt32(Reader["fldId"]);
                    version.fldVersion = Reader["fldVersion"].ToString();
                    version.fldSize = Convert.ToDecimal(Reader["fldSize"]);
                }

                Reader.Close();
                cmd.Connection.Close();

                return version;
            }
        }

        public List<tblVersion> GetAll()
        {
            // Highest fldId first; an empty table gives an empty list, not null.
            using (SqlCommand cmd = new SqlCommand("SELECT fldId, fldVersion, fldSize FROM tblVersion ORDER BY fldId DESC", CreateConnection()))
            {
                var Reader = cmd.ExecuteReader();

                var versions = new List<tblVersion>();

                while (Reader.Read())
                {
                    var version = new tblVersion();

                    version.fldId = Convert.ToInt32(Reader["fldId"]);
                    version.fldVersion = Reader["fldVersion"].ToString();
                    version.fldSize = Convert.ToDecimal(Reader["fldSize"]);

                    versions.Add(version);
                }

                Reader.Close();
                cmd.Connection.Close();

                return versions;
            }
        }

        /// <summary>
        /// Collects every change row whose fldVersionId equals id, in no fixed order since the
        /// query has no ORDER BY; an unknown id gives an empty list.
        /// </summary>
        public List<tblVersionChanges> GetAllChangesByVersionId(int id)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId, fldVersionId, fldVersionChange FROM tblVersionChanges WHERE fldVersionId = @id", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);

                var Reader = cmd.ExecuteReader();

                var changes = new List<tblVersionChanges>();

                while (Reader.Read())
                {
                    var change = new tblVersionChanges();

                    change.fldId = Convert.ToInt32(Reader["fldId"]);
                    change.fldVersionId = Convert.ToInt32(Reader["fldVersionId"]);
                    change.fldVersionChange = Reader["fldVersionChange"].ToString();

                    changes.Add(change);
                }

                Reader.Close();
                cmd.Connection.Close();

                return changes;
            }
        }
    }
}
