/*
 * Searches and lists tblTemplate rows and bumps a template's use counter. Each query maps fldId,
 * fldTemplateName, fldTemplateCount and fldTemplateDate into tblTemplate objects on a connection
 * from CreateConnection, closing reader and connection before returning. The search and by-type
 * queries put the highest fldTemplateCount first, so every UpdateCount call can move a template up
 * in their results; GetAll ignores the count.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    public class template_factory : Repo<tblTemplate>
    {
        /// <summary>
        /// Matches names containing search anywhere, in any type, sorted by count then date, both
        /// descending: with A at count 3, B at count 7 and C at count 7 but newer than B, the order
        /// is C, B, A.
        /// </summary>
        public List<tblTemplate> SearchTemplate(string search)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId, fldTemplateName, fldTemplateCount, fldTemplateDate FROM tblTemplate WHERE fldTemplateName LIKE @search ORDER BY fldTemplateCount DESC, fldTemplateDate DESC", CreateConnection()))
            {
                // The surrounding % turns search into a substring pattern; an empty search matches
                // every row with a non-null name, and % or _ typed by the user also act as
                // wildcards.
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");

                var Reader = cmd.ExecuteReader();

                var templates = new List<tblTemplate>();

                while (Reader.Read())
                {
                    var template = new tblTemplate();
                    template.fldId = Convert.ToInt32(Reader["fldId"]);
                    template.fldTemplateName = Reader["fldTemplateName"].ToString();
                    template.fldTemplateCount = Convert.ToInt32(Reader["fldTemplateCount"]);
                    // Convert.ToInt32 and Convert.ToDateTime throw on a database NULL, so
                    // fldTemplateCount and fldTemplateDate must be filled for every row read.
                    template.fldTemplateDate = Convert.ToDateTime(Reader["fldTemplateDate"]);

                    templates.Add(template);
                }

                Reader.Close();
                cmd.Connection.Close();

                return templates;
            }
        }

        /// <summary>
        /// Same as SearchTemplate but also requires fldTemplateType to equal type; parameter order
        /// does not matter since they are bound by name.
        /// </summary>
        public List<tblTemplate> SearchTemplateByType(string search, int type)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId, fldTemplateName, fldTemplateCount, fldTemplateDate FROM tblTemplate WHERE fldTemplateName LIKE @search AND fldTemplateType = @type ORDER BY fldTemplateCount DESC, fldTemplateDate DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@type", type);
                cmd.Parameters.AddWithValue("@search", "%" + search + "%");

                var Reader = cmd.ExecuteReader();

                var templates = new List<tblTemplate>();

                while (Reader.Read())
                {
                    var template = new tblTemplate();
                    template.fldId = Convert.ToInt32(Reader["fldId"]);
                    template.fldTemplateName = Reader["fldTemplateName"].ToString();
                    template.fldTemplateCount = Convert.ToInt32(Reader["fldTemplateCount"]);
                    template.fldTemplateDate = Convert.ToDateTime(Reader["fldTemplateDate"]);

                    templates.Add(template);
                }

                Reader.Close();
                cmd.Connection.Close();

                return templates;
            }
        }

        /// <summary>
        /// Every template of one type, no name filter, in the same count-then-date order.
        /// </summary>
        public List<tblTemplate> GetAllByType(int type)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId, fldTemplateName, fldTemplateCount, fldTemplateDate FROM tblTemplate WHERE fldTemplateType = @type ORDER BY fldTemplateCount DESC, fldTemplateDate DESC", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@type", type);

                var Reader = cmd.ExecuteReader();

                var templates = new List<tblTemplate>();

                while (Reader.Read())
                {
                    var template = new tblTemplate();
                    template.fldId = Convert.ToInt32(Reader["fldId"]);
                    template.fldTemplateName = Reader["fldTemplateName"].ToString();
                    template.fldTemplateCount = Convert.ToInt32(Reader["fldTemplateCount"]);
                    template.fldTemplateDate = Convert.ToDateTime(Reader["fldTemplateDate"]);

                    templates.Add(template);
                }

                Reader.Close();
                cmd.Connection.Close();

                return templates;
            }
        }

        /// <summary>
        /// All templates of every type, newest fldTemplateDate first, with fldTemplateCount read
        /// but not used for ordering.
        /// </summary>
        public List<tblTemplate> GetAll()
        {
            using (SqlCommand cmd = new SqlCommand("SELECT fldId, fldTemplateName, fldTemplateCount, fldTemplateDate FROM tblTemplate ORDER BY fldTemplateDate DESC", CreateConnection()))
            {
                var Reader = cmd.ExecuteReader();

                var templates = new List<tblTemplate>();

                while (Reader.Read())
                {
                    var template = new tblTemplate();
                    template.fldId = Convert.ToInt32(Reader["fldId"]);
                    template.fldTemplateName = Reader["fldTemplateName"].ToString();
                    template.fldTemplateCount = Convert.ToInt32(Reader["fldTemplateCount"]);
                    template.fldTemplateDate = Convert.ToDateTime(Reader["fldTemplateDate"]);

                    templates.Add(template);
                }

                Reader.Close();
                cmd.Connection.Close();

                return templates;
            }
        }

        public void UpdateCount(int id)
        {
            // The increment runs inside the UPDATE itself instead of reading the count into C# and
            // writing it back; an unknown id changes no rows.
            using (SqlCommand cmd = new SqlCommand("UPDATE tblTemplate SET fldTemplateCount = fldTemplateCount + 1 WHERE fldId=@fldId", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("fldId", id);
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }
    }
}
