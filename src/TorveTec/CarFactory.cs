/*
 * Loads every car whose tblCustomerid equals the given customer id and maps each row onto a new
 * tblCar, using the connection the Repo base class returns from CreateConnection. The reader is
 * read to the end into a list. The reader is closed first, then the connection, and then the list
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Repository
{
    //----------------------------------------
    // Car repo class specific extra methods
    //----------------------------------------
    public class CarFactory : Repo <tblCar>
    {
        //-------------------------------
        // Get the customers cars
        //-------------------------------
        public List<tblCar> GetCarsByCustomerId(int id)
        {
            string sqlQuery = "SELECT * FROM tblCar WHERE tblCustomerid = @id";
            using (SqlCommand command = new SqlCommand(sqlQuery, CreateConnection()))
            {
                command.Parameters.AddWithValue("@id", id);

                // ExecuteReader requires the connection from CreateConnection to already be open.
                SqlDataReader reader = command.ExecuteReader();

                List<tblCar> tblCars = new List<tblCar>();
                while (reader.Read())
                {
                    tblCar tblCar = new tblCar();
                    // A NULL in an integer column makes Convert.ToInt32 throw. A NULL in a text
                    // column becomes an empty string through ToString.
                    tblCar.fldId = Convert.ToInt32(reader["fldId"]);
                    tblCar.fldCarModel = reader["fldCarModel"].ToString();
                    tblCar.fldRegistration = reader["fldRegistration"].ToString();
                    tblCar.fldStelnr = reader["fldStelnr"].ToString();
                    tblCar.fldMotorKode = reader["fldMotorkode"].ToString();
                    tblCar.tblCustomerid = Convert.ToInt32(reader["tblCustomerid"]);
                    tblCar.fldCarBrand = reader["fldCarBrand"].ToString();
                    tblCar.fldYear = reader["fldYear"].ToString();
                    tblCars.Add(tblCar);
                }
                reader.Close();
                // The using block disposes only the command, so this explicit Close is what
                // releases the connection.
                command.Connection.Close();
                return tblCars;
            }
        }
    }
}
