/*
 * Reads the first row of tblJournalTemplateItem matching a template id into a
 * tblJournalTemplateItem, filling only fldId and fldText.
 */
using System;
using System.Data.SqlClient;

namespace Repository
{
    public class TemplateJournalItem_Factory : Repo<tblJournalTemplateItem>
    {
        public tblJournalTemplateItem GetTemplateJournalItemByTemplateId(int id)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId,fldText FROM tblJournalTemplateItem WHERE tblTemplateId = @id", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);

                var Reader = cmd.ExecuteReader();

                // Built before reading, so when no row matches the caller gets this object with
                // fldId 0 and fldText null instead of null.
                var template = new tblJournalTemplateItem();

                if (Reader.Read())
                    {
                        template.fldId = Convert.ToInt32(Reader["fldId"]);
                        template.fldText = Reader["fldText"].ToString();
                    }

                Reader.Close();
                cmd.Connection.Close();

                return template;
            }
        }
    }
}
