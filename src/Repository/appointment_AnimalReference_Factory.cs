/*
 * Deletes every animal link row that belongs to one appointment, leaving the appointment and the
 * animals untouched. An id with no links deletes nothing.
 */
using System.Data.SqlClient;

namespace Repository
{
    public class appointmentAnimalReferenceFactory : Repo<tblAppointments_AnimalReferences>
    {
        public void DeleteReferenceByApointmentId(int id)
        {
            string sql = "DELETE FROM tblAppointments_AnimalReferences WHERE tblAppointmentsfldId=@fldId";
            using (SqlCommand cmd = new SqlCommand(sql, CreateConnection()))
            {
                cmd.Parameters.AddWithValue("fldId", id);
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }
    }
}
