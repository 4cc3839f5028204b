/*
 * Holds one row of tblCar as plain auto-properties with no logic, filled column by column by
 * CarFactory.GetCarsByCustomerId.
 */
namespace Repository
{
    public class tblCar 
    {

        //------------------------------
        // Property - tblCar.fldId
        //------------------------------
        public int fldId
        {
            // Filled with Convert.ToInt32, so a NULL id throws while loading.
            get;
            set;
        }
        //------------------------------
        // Property - tblCar.fldCarModel
        //------------------------------
        public string fldCarModel
        {
            get;
            set;
        }
        //------------------------------
        // Property - tblCar.fldRegistration
        //------------------------------
        public string fldRegistration
        {
            get;
            set;
        }
        //------------------------------
        // Property - tblCar.fldStelnr
        //------------------------------
        public string fldStelnr
        {
            get;
            set;
        }
        //------------------------------
        // Property - tblCar.fldMotorKode
        //------------------------------
        public string fldMotorKode
        {
            // CarFactory reads this from column fldMotorkode. The difference in case still
            // resolves because SqlDataReader falls back to a case-insensitive name lookup.
            get;
            set;
        }
        //------------------------------
        // Property - tblCar.tblCustomerid
        //------------------------------
        public int tblCustomerid
        {
            // Holds the owning customer's id, which is the value GetCarsByCustomerId filters on.
            get;
            set;
        }
        //------------------------------
        // Property - tblCar.fldCarBrand
        //------------------------------
        public string fldCarBrand
        {
            get;
            set;
        }
        //------------------------------
        // Property - tblCar.fldYear
        //------------------------------
        public string fldYear
        {
            // The year is kept as text filled through ToString, so a NULL column gives an empty
            // string rather than failing.
            get;
            set;
        }
    }
}
