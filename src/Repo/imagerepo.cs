/*
 * Loads the images stored for one animal through hand-written SQL on Repo's connection.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    public class image_factory : Repo<tblImage>
    {
        /// <summary>
        /// Selects all columns but copies only fldId and fldImage; every other property keeps its
        /// default. Returns an empty list when the animal has no images.
        /// </summary>
        public List<tblImage> GetImagesByAnimalId(int id)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT * FROM tblImage where tblAnimalfldId = @id", CreateConnection()))
            {
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataReader dr = cmd.ExecuteReader();
                List<tblImage> list = new List<tblImage>();
                while (dr.Read())
                {
                    tblImage image = new tblImage();
                    image.fldId = System.Convert.ToInt32(dr["fldId"]);
                    image.fldImage = dr["fldImage"].ToString();
                    list.Add(image);
                }
                dr.Close();
                cmd.Connection.Close();
                return list;
            }
        }
    }
}
