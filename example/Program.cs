// The library's start: stores a customer with two animals, their journals and an invoice with its
// first payment, then prints a customer search, an animal's journal and the day's invoices.
using System;
using Repository;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Each step uses an id returned by an earlier Insert, so the order matters: customer, then
        /// animals and journals, then payment method, invoice and its first payment. The queries at
        /// the end read back what was just stored.
        /// </summary>
        public static void Main()
        {
            DateTime today = DateTime.Today;
            // Insert returns the new row's id, which becomes the owner key for both animals and
            // the invoice below.
            int customerId = new customer_factory().Insert(new tblCustomer { fldName = "Karen Hansen", fldAddress = "Skovvej 12", fldPhone = "20304050" });
            Animal_Factory animals = new Animal_Factory();
            journalFactory journals = new journalFactory();
            int dogId = animals.Insert(new tblAnimal { tblCustomerfldId = customerId, fldName = "Bella", fldType = "Hund", fldRace = "Labrador" });
            int catId = animals.Insert(new tblAnimal { tblCustomerfldId = customerId, fldName = "Mis", fldType = "Kat", fldRace = "Huskat" });
            journals.Insert(new tblJournal { tblAnimalfldId = dogId, fldDate = today, fldTekst = "Vaccineret mod hundegalskab" });
            journals.Insert(new tblJournal { tblAnimalfldId = catId, fldDate = today, fldTekst = "Kloklipning" });

            // The payment method is stored before the invoice because both the invoice and the
            // payment record refer to its id.
            int paymentId = new payment_Factory().Insert(new tblPayment { fldPayment = "Kontant" });
            Faktura_Factory fakturas = new Faktura_Factory();
            // The invoice number comes from fakturas.getnewid() while the row is built. The
            // returned fakturaId links the payment record on the next line.
            int fakturaId = fakturas.Insert(new tblFaktura { tblCustomerfldId = customerId, fldDate = today, fldPrice = 450m, tblPaymentfldId = paymentId, fldFakturaNr = fakturas.getnewid(), fldFile = "faktura.pdf" });
            // The amount matches the invoice's 450 price, and fldFirstPayment marks this record as
            // the first payment.
            new Betaling_factory().Insert(new tblBetaling { tblFakturaid = fakturaId, fldBeloeb = 450m, fldPayment = paymentId, fldDate = today, fldFirstPayment = true });

            Console.WriteLine("Customers matching \"Hansen\":");
            foreach (tblCustomerReturn customer in new customer_factory().SearchCustomers("Hansen", 0, true))
            {
                Console.WriteLine("  " + customer.fldId + "  " + customer.fldName + ", " + customer.fldAddress + ", " + customer.fldPhone);
            }
            Console.WriteLine("Bella's journal:");
            // Only dogId is passed, so only the vaccination entry is listed and the cat's entry is
            // left out.
            foreach (tblJournal journal in journals.GetJournalsByAnimalId(dogId))
            {
                Console.WriteLine("  " + journal.fldDate.ToShortDateString() + "  " + journal.fldTekst);
            }
            Console.WriteLine("Today's invoices:");
            // The invoice above was stored with today's date, so it is expected to appear in this
            // search.
            foreach (tblFakturaReturn faktura in fakturas.SearchFakturaByDate(today, 0, true))
            {
                Console.WriteLine("  " + faktura.fldFakturanr + "  " + faktura.fldDate + "  " + faktura.fakturaType + "  " + faktura.fldPrice + "  paid " + faktura.fldIndbetalt + " (" + faktura.fldPayment + ")");
            }
        }
    }
}
