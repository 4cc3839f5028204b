/*
 * Loads all item rows of one template into tblTemplateItem objects, returning an empty list when
 * the id has none.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    public class templateitem_factory : Repo<tblTemplateItem>
    {
        public List<tblTemplateItem> GetTemplateItemsByTemplateId(int id)
        {
            // No ORDER BY, so item order is whatever the server returns; tblTemplateId is not
            // selected and stays 0 on each object.
            using (SqlCommand cmd = new SqlCommand("SELECT fldId,fldItemName,fldItemYdelse, fldItemType, fldItemAntal, fldItemPris FROM tblTemplateItem WHERE tblTemplateId = @id", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);

                var Reader = cmd.ExecuteReader();

                var templates = new List<tblTemplateItem>();

                while (Reader.Read())
                {
                    var template = new tblTemplateItem();
                    template.fldId = Convert.ToInt32(Reader["fldId"]);
                    template.fldItemName = Reader["fldItemName"].ToString();
                    // Text fields go through ToString, so a NULL column becomes an empty string
                    // rather than throwing, unlike fldId's Convert.ToInt32.
                    template.fldItemYdelse = Reader["fldItemYdelse"].ToString();
                    template.fldItemType = Reader["fldItemType"].ToString();
                    template.fldItemAntal = Reader["fldItemAntal"].ToString();
                    template.fldItemPris = Reader["fldItemPris"].ToString();

                    templates.Add(template);
                }

                Reader.Close();
                cmd.Connection.Close();

                return templates;
            }
        }
    }
}
