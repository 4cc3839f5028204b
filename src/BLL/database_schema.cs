/*
 * Plain row classes whose property names match database column names. When one of them is used as
 * T in Repo<T>, its class name becomes the table name. Its writable properties become the column
 * list for SELECT mapping, INSERT and UPDATE. The Return variants carry extra fields that are
 * filled by hand in joined queries.
 */
using System;

namespace Repository
{
    /// <summary>
    /// fldBirthDate is held as a string, so the journal search can match it with LIKE text
    /// patterns.
    /// </summary>
    public class tblAnimal
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public string fldName { get; set; }
        public string fldRace { get; set; }
        public string fldType { get; set; }
        public string fldBirthDate { get; set; }
        public string fldEkstra { get; set; }
        public bool fldOffline { get; set; }
        public string fldAnimalId { get; set; }
        public bool fldDeleted { get; set; }
    }
    /// <summary>
    /// This class does not inherit tblAnimal; it repeats those fields without fldDeleted and adds
    /// owner and reference fields.
    /// </summary>
    public class tblAnimalReturn
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public string fldName { get; set; }
        public string fldRace { get; set; }
        public string fldType { get; set; }
        public string fldBirthDate { get; set; }
        public string fldEkstra { get; set; }
        public bool fldOffline { get; set; }
        public string fldAnimalId { get; set; }

        /// <summary>
        /// tblCustomerID is a string here, while tblCustomerfldId above is an int.
        /// </summary>
        public string tblCustomerID { get; set; }
        public string fldCustomerName { get; set; }

        public int fldReferenceId { get; set; }

    }



    public class tblCustomer
    {
        public int fldId { get; set; }
        public string fldName { get; set; }
        public string fldAddress { get; set; }
        public string fldEmail { get; set; }
        public bool fldOffline { get; set; }
        public string fldExtra { get; set; }
        public string fldPhone { get; set; }
        public bool fldDeleted { get; set; }
        public int fldArchived { get; set; }
    }
    /// <summary>
    /// Inherits every tblCustomer field and adds none, so mapping it yields the same columns as
    /// tblCustomer.
    /// </summary>
    public class tblCustomerReturn : tblCustomer
    {
    }

    public class tblPhone
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
    }

    /// <summary>
    /// The date and the time of day are held in two separate properties, a DateTime and a TimeSpan.
    /// </summary>
    public class tblAppointments
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public DateTime fldDate { get; set; }
        public TimeSpan fldTime { get; set; }
        public string fldText { get; set; }
        public bool fldOffline { get; set; }
        public int fldRowNumber { get; set; }
        public bool fldCancelled { get; set; }
        public bool fldDone { get; set; }
        public bool fldSent { get; set; }
    }
    /// <summary>
    /// Repo&lt;T&gt; turns every writable property into a column, including inherited ones, so
    /// using this type as T would also treat fldName, fldPhone and fldAddress as columns.
    /// </summary>
    public class tblAppointmentReturn : tblAppointments
    {
        public string fldName { get; set; }
        public string fldPhone { get; set; }
        public string fldAddress { get; set; }
    }

    public class tblAppointments_AnimalReferences
    {
        public int tblAppointmentsfldId { get; set; }
        public int tblAnimalfldId { get; set; }
        public int fldId { get; set; }
        public bool fldOffline { get; set; }
    }

    public class tblApotek
    {
        public int fldId { get; set; }
        public string fldApotek { get; set; }
    }
    /// <summary>
    /// fldPayment is an int here but a string in tblBetalingReturn.
    /// </summary>
    public class tblBetaling
    {
        public int fldId { get; set; }
        public decimal fldBeloeb { get; set; }
        public decimal fldRestBeloeb { get; set; }
        public int tblFakturaid { get; set; }
        public int fldPayment { get; set; }
        public DateTime fldDate { get; set; }
        public bool fldFirstPayment { get; set; }
    }
    public class tblBetalingReturn
    {
        public int fldId { get; set; }
        public decimal fldBeloeb { get; set; }
        public int tblFakturaid { get; set; }
        /// <summary>
        /// This string holds the payment as text, unlike the int in tblBetaling.
        /// </summary>
        public string fldPayment { get; set; }
        public decimal fldRestBeloeb { get; set; }
        public DateTime fldDate { get; set; }
    }
}
