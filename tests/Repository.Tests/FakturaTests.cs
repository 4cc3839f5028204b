/*
 * Checks the invoice and payment queries of Faktura_Factory, Betaling_factory and payment_Factory.
 * The constructor makes sure the payment types exist. The Faktura helper stores an invoice
 * together with its first payment, and Betaling adds later payments. Most list queries return one
 * row per payment, so one invoice can appear several times. Each test uses its own dates and owner
 * tags and traces the expected amounts from the numbers it inserts.
 */
using System;
using System.Linq;
using System.Windows;
using Repository;
using Xunit;

namespace Repository.Tests
{
    [Collection("db")]
    public class FakturaTests
    {
        /// <summary>
        /// These are ids of payment types. They only match if the constructor's inserts into an
        /// empty table received ids 1 to 4 in order, which leaves MobilePay as 3.
        /// </summary>
        private const int Kontant = 1, Dankort = 2, Kredit = 4;

        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test. A result of
        /// 0 means the name is missing, and only missing names are inserted.
        /// </summary>
        public FakturaTests()
        {
            payment_Factory payments = new payment_Factory();
            foreach (string name in new[] { "Kontant", "Dankort", "MobilePay", "Kredit" })
            {
                if (payments.GetPaymentByName(name) == 0)
                {
                    payments.Insert(new tblPayment { fldPayment = name });
                }
            }
        }

        // An invoice with its first payment, as the program stores it.
        private static int Faktura(int customer, DateTime date, decimal price, int payment, decimal rest = 0)
        {
            Faktura_Factory fakturas = new Faktura_Factory();
            // fldRestBetaling is the amount still owed. getnewid supplies the invoice number that
            // Nr formats.
            int id = fakturas.Insert(new tblFaktura { tblCustomerfldId = customer, fldDate = date, fldPrice = price, tblPaymentfldId = payment, fldFakturaNr = fakturas.getnewid(), fldRestBetaling = rest, fldFile = "f.pdf" });
            // The first payment covers price minus rest. For example, 18900 with rest 900 records
            // 18000 paid and 900 left, as Job18 checks.
            Betaling(id, date, price - rest, rest, payment, true);
            return id;
        }

        private static int Betaling(int faktura, DateTime date, decimal amount, decimal rest, int payment, bool first = false)
        {
            return new Betaling_factory().Insert(new tblBetaling { tblFakturaid = faktura, fldDate = date, fldBeloeb = amount, fldRestBeloeb = rest, fldPayment = payment, fldFirstPayment = first });
        }

        private static string Nr(int faktura)
        {
            // Pads the number to five digits, so 42 becomes F 00042.
            return "F " + new Faktura_Factory().Get(faktura).fldFakturaNr.ToString("00000");
        }

        [Fact]
        public void Job18_ACustomersInvoices()
        {
            Faktura_Factory fakturas = new Faktura_Factory();
            int customer = AnimalTests.Owner("Kx18");
            int cheap = Faktura(customer, new DateTime(2027, 5, 3), 18100m, Kontant);
            // The two invoices differ in date, price and payment type, so the order codes give
            // different sequences. The other owner's invoice must never appear.
            int credit = Faktura(customer, new DateTime(2027, 5, 1), 18900m, Kredit, rest: 900m);
            int part = Betaling(credit, new DateTime(2027, 5, 20), 500m, 400m, Dankort);
            Faktura(AnimalTests.Owner("Kx18 b"), new DateTime(2027, 5, 2), 18500m, Kontant);

            // This query gives one row per invoice, while FakturaByUserID below gives one row per
            // payment.
            Assert.Equal(new[] { cheap, credit }, fakturas.GetFakturaByUserID(customer, 0, true).Select(f => f.fldId));
            Assert.Equal(new[] { cheap, credit }, fakturas.GetFakturaByUserID(customer, 1, false).Select(f => f.fldId));
            Assert.Equal(new[] { credit, cheap }, fakturas.GetFakturaByUserID(customer, 2, false).Select(f => f.fldId));
            // The row carries the invoice's own date, 1 May, not the date of the later payment.
            Assert.Equal(new DateTime(2027, 5, 1), fakturas.GetFakturaByUserID(customer, 2, false)[0].fldDate);

            var rows = fakturas.FakturaByUserID(customer, 0, true);
            // credit appears twice, once for each of its payments, and rows[0] is its later
            // Dankort part payment.
            Assert.Equal(new[] { credit, cheap, credit }, rows.Select(f => f.fldId));
            // The date comes back as a short-date string and the number in Nr's format. Paying 500
            // leaves 400.
            Assert.Equal((Nr(credit), new DateTime(2027, 5, 20).ToShortDateString(), "Dankort", 500m, 400m), (rows[0].fldFakturanr, rows[0].fldDate, rows[0].fldPayment, rows[0].fldIndbetalt, rows[0].fldRestBetaling));
            // This is the first Kredit payment: 18900 minus 900 gives 18000 paid, with 900 left.
            Assert.Equal(("Kredit", 18000m, 900m), (rows[2].fldPayment, rows[2].fldIndbetalt, rows[2].fldRestBetaling));

            // Price is matched as text. 189 hits 18900 but not 18100 or 18500, and both payments
            // of that invoice come back.
            var byPrice = fakturas.SearchFakturaByUserIDAndPrice(customer, "189");
            Assert.Equal(new[] { "Dankort", "Kredit" }, byPrice.Select(f => f.fldPayment));
            Assert.Equal(18900m, byPrice[0].fldPrice);
            // Only the invoice dated 3 May matches, and since it was paid in full its rest is 0.
            var byDate = fakturas.SearchFakturaByUserIDAndDate(customer, new DateTime(2027, 5, 3));
            Assert.Equal((cheap, "Kontant", 18100m, 0m), (byDate.Single().fldId, byDate[0].fldPayment, byDate[0].fldIndbetalt, byDate[0].fldRestBetaling));
            // The part payment was inserted last, so it ends the invoice's payment list.
            Assert.Equal(part, new Betaling_factory().GetBetalingerByFakturaId(credit).Last().fldId);
        }

        [Fact]
        public void Job19_InvoiceList_BySearchOrDate()
        {
            Faktura_Factory fakturas = new Faktura_Factory();
            DateTime day = new DateTime(2027, 6, 9);
            int customer = AnimalTests.Owner("Kx19");
            int paid = Faktura(customer, day, 19100m, Kontant);
            // Customer id 0 gives an invoice without a customer, which the list shows as Simpel
            // faktura.
            int simple = Faktura(0, day, 19200m, Dankort);
            int unpaid = Faktura(customer, day, 19300m, Kontant, rest: 300m);
            // The remaining 300 is paid the next day, which gives the unpaid invoice a second
            // payment row with its own date.
            Betaling(unpaid, day.AddDays(1), 300m, 0m, Kredit);

            // With the flag false the date selects the rows. The three invoices of the day yield
            // four payment rows, and the next day yields one.
            Assert.Equal(4, fakturas.GetCount("", day, false));
            Assert.Equal(1, fakturas.GetCount("", day.AddDays(1), false));
            // With the flag true the text selects instead. 193 matches the 19300 invoice and
            // counts its two rows.
            Assert.Equal(2, fakturas.GetCount("193", day, true));

            var page1 = fakturas.GetAllFakturasWithPaging(1, 2, "", day, false);
            // Both rows of the 19300 invoice fill page 1 and are Hidden. The other invoices on
            // page 2 are Visible.
            Assert.Equal(new[] { unpaid, unpaid }, page1.Select(f => f.fldId));
            Assert.Equal((Visibility.Hidden, "Kredit", 300m, 0m), (page1[0].visible, page1[0].fldPayment, page1[0].fldIndbetalt, page1[0].fldRestBetaling));
            // A first payment of 19300 with 300 left records 19000 paid.
            Assert.Equal((Visibility.Hidden, 19000m, 300m), (page1[1].visible, page1[1].fldIndbetalt, page1[1].fldRestBetaling));
            var page2 = fakturas.GetAllFakturasWithPaging(2, 2, "", day, false);
            Assert.Equal(new[] { simple, paid }, page2.Select(f => f.fldId));
            Assert.Equal(("Simpel faktura", Visibility.Visible), (page2[0].fldName, page2[0].visible));
            Assert.Equal(("Kx19", Visibility.Visible, Nr(paid)), (page2[1].fldName, page2[1].visible, page2[1].fldFakturanr));
            // Searching for 192 with the flag true finds only the invoice without a customer.
            Assert.Equal(new[] { simple }, fakturas.GetAllFakturasWithPaging(1, 10, "192", day, true).Select(f => f.fldId));
        }

        [Fact]
        public void Job20_UnpaidCreditInvoices()
        {
            Faktura_Factory fakturas = new Faktura_Factory();
            // Baseline for the parameterless count, compared after the six inserts below.
            int cash = fakturas.GetCount();
            int b = Faktura(AnimalTests.Owner("Kx20 B"), new DateTime(2027, 7, 1), 300m, Kredit, rest: 300m);
            int a = Faktura(AnimalTests.Owner("Kx20 A"), new DateTime(2027, 7, 3), 200m, Kredit, rest: 150m);
            int c = Faktura(AnimalTests.Owner("Kx20 C"), new DateTime(2027, 7, 2), 100m, Kredit, rest: 100m);
            // A's second payment is dated 10 July, later than every invoice date, and its row
            // shows that date.
            Betaling(a, new DateTime(2027, 7, 10), 50m, 150m, Kontant);
            // D is Kredit with nothing owing, while E and the customer-less invoice are cash. None
            // of them are in own, so the order checks ignore them.
            Faktura(AnimalTests.Owner("Kx20 D"), new DateTime(2027, 7, 4), 400m, Kredit);
            Faktura(AnimalTests.Owner("Kx20 E"), new DateTime(2027, 7, 4), 500m, Kontant);
            Faktura(0, new DateTime(2027, 7, 4), 600m, Kontant);

            int[] own = { a, b, c };
            // The parameters are page, page size, order code and ascending flag, and each result
            // is reduced to its ids.
            Func<int, int, int, bool, int[]> unpaid = (page, size, order, asc) => fakturas.GetAllUnpaidFakturasWithPaging(page, size, order, asc).Select(f => f.fldId).ToArray();
            // Intersect keeps the order of the left sequence, so only the relative order of a, b
            // and c is checked, even when other unpaid invoices exist.
            Assert.Equal(new[] { b, a, c }, unpaid(1, 100, 0, true).Intersect(own));
            // Order code 1 descending gives c, b, a, the reverse of the owner names A, B, C.
            Assert.Equal(new[] { c, b, a }, unpaid(1, 100, 1, false).Intersect(own));
            // Paging must agree with the full list, so pages 1 and 2 of size 2 equal its first
            // four rows.
            Assert.Equal(unpaid(1, 100, 1, false).Take(4), unpaid(1, 2, 1, false).Concat(unpaid(2, 2, 1, false)));
            // Order code 2 ascending gives b, c, a, which follows the invoice dates 1, 2 and 3
            // July.
            Assert.Equal(new[] { b, c, a }, unpaid(1, 100, 2, true).Intersect(own));
            // Order code 3 descending gives b, a, c, which matches both the prices 300, 200, 100
            // and the rests 300, 150, 100.
            Assert.Equal(new[] { b, a, c }, unpaid(1, 100, 3, false).Intersect(own));
            tblFakturaReturn row = fakturas.GetAllUnpaidFakturasWithPaging(1, 100, 0, true).Single(f => f.fldId == a);
            // The row keeps the invoice's Kredit type and its 150 rest but shows the date of the
            // latest payment, 10 July.
            Assert.Equal(("Kx20 A", "Kredit", 150m, Nr(a), new DateTime(2027, 7, 10).ToShortDateString()), (row.fldName, row.fldPayment, row.fldRestBetaling, row.fldFakturanr, row.fldDate));
            // The count rises by exactly two across the six invoices added here.
            Assert.Equal(cash + 2, fakturas.GetCount());
        }

        [Fact]
        public void Job21_ADaysInvoices()
        {
            Faktura_Factory fakturas = new Faktura_Factory();
            DateTime day = new DateTime(2027, 8, 11);
            // This invoice is dated five days earlier. Its first payment is 2100 minus 1000, which
            // is 1100, and 600 paid on the day leaves 400.
            int older = Faktura(AnimalTests.Owner("Kx21"), day.AddDays(-5), 2100m, Kredit, rest: 1000m);
            Betaling(older, day, 600m, 400m, Kontant);
            int today = Faktura(0, day, 2200m, Dankort);
            Faktura(0, day.AddDays(1), 2300m, Kontant);

            var list = fakturas.SearchFakturaByDate(day, 0, true);
            Assert.Equal(new[] { older, today }, list.Select(f => f.fldId));
            // A payment on an older invoice is listed as Delbetaling with price 0 and only the 600
            // paid that day. The customer-less invoice below shows N/A as its phone.
            Assert.Equal(("Delbetaling", 0m, 600m, 400m, "Kontant", "1", day.ToShortDateString()), (list[0].fakturaType, list[0].fldPrice, list[0].fldIndbetalt, list[0].fldRestBetaling, list[0].fldPayment, list[0].fldPhone, list[0].fldDate));
            Assert.Equal(("Faktura", 2200m, "Dankort", "N/A"), (list[1].fakturaType, list[1].fldPrice, list[1].fldPayment, list[1].fldPhone));

            // The payment type id keeps only rows paid that way, so Dankort leaves just today's
            // invoice.
            var dankort = fakturas.SearchFakturaByDateANDPaymentType(day, 0, true, Dankort);
            Assert.Equal((today, "Dankort", 2200m), (dankort.Single().fldId, dankort[0].fldPayment, dankort[0].fldIndbetalt));
            // Id 3 is MobilePay, which no payment here uses.
            Assert.Empty(fakturas.SearchFakturaByDateANDPaymentType(day, 0, true, 3));
            int part = Faktura(0, day.AddDays(2), 2400m, Dankort, rest: 400m);
            var partial = fakturas.SearchFakturaByDateANDPaymentType(day.AddDays(2), 0, true, Dankort);
            // For a partly paid invoice the row shows the first payment, 2400 minus 400 giving
            // 2000, with 400 left.
            Assert.Equal((part, 2000m, 400m), (partial.Single().fldId, partial[0].fldIndbetalt, partial[0].fldRestBetaling));
        }

        [Fact]
        public void Job22_InvoicesByYearMonthWeekOrDay()
        {
            Faktura_Factory fakturas = new Faktura_Factory();
            // 7 March 2033 is a Monday and 13 March is a Sunday, which the week checks below rely
            // on.
            int jan = Faktura(0, new DateTime(2033, 1, 12), 100m, Kontant);
            int mar = Faktura(0, new DateTime(2033, 3, 7), 200m, Dankort);
            int part = Betaling(jan, new DateTime(2033, 3, 9), 10m, 0m, Kontant);
            int late = Faktura(0, new DateTime(2033, 3, 20), 300m, Kontant);
            Faktura(0, new DateTime(2034, 3, 8), 400m, Kontant);
            // This invoice has no payment at all. The lists built from payment rows leave it out,
            // while the month and year lists include it.
            int unpaid = fakturas.Insert(new tblFaktura { fldDate = new DateTime(2033, 3, 25), fldPrice = 500m, tblPaymentfldId = Kontant, fldFakturaNr = fakturas.getnewid() });

            // 2033 holds four payment rows, so pages of 3 split them 3 and 1, and the page count
            // is 2.
            Assert.Equal(new[] { late, jan, mar }, fakturas.GetFakturasWithPaging(new DateTime(2033, 5, 5), 1, 3, Faktura_Factory.FakturaGetType.Year).Select(f => f.fldId));
            Assert.Equal(new[] { jan }, fakturas.GetFakturasWithPaging(new DateTime(2033, 5, 5), 2, 3, Faktura_Factory.FakturaGetType.Year).Select(f => f.fldId));
            Assert.Equal(2, fakturas.GetPageCount(new DateTime(2033, 5, 5), Faktura_Factory.FakturaGetType.Year, 3));
            // March holds three payment rows, since jan's January payment and the 2034 invoice
            // drop out, so pages of 1 give a count of 3.
            Assert.Equal(new[] { late, jan, mar }, fakturas.GetFakturasWithPaging(new DateTime(2033, 3, 1), 1, 10, Faktura_Factory.FakturaGetType.Month).Select(f => f.fldId));
            Assert.Equal(3, fakturas.GetPageCount(new DateTime(2033, 3, 1), Faktura_Factory.FakturaGetType.Month, 1));
            var day = fakturas.GetFakturasWithPaging(new DateTime(2033, 3, 9), 1, 10, Faktura_Factory.FakturaGetType.Date);
            // On 9 March only the part payment exists. Its row carries the invoice id jan, the
            // payment id and the type Delbetaling, and it is Hidden.
            Assert.Equal((jan, part, "Delbetaling", Visibility.Hidden), (day.Single().fldId, day[0].tblBetalingsid, day[0].fakturaType, day[0].visible));
            Assert.Equal(1, fakturas.GetPageCount(new DateTime(2033, 3, 9), Faktura_Factory.FakturaGetType.Date, 10));
            // The week of Thursday 10 March runs from Monday the 7th to Sunday the 13th. It takes
            // mar and the part payment but not late on the 20th.
            Assert.Equal(new[] { jan, mar }, fakturas.GetFakturasWithPaging(new DateTime(2033, 3, 10), 1, 10, Faktura_Factory.FakturaGetType.Week).Select(f => f.fldId));
            // Sunday 13 March falls in that same week, so two rows at size 1 give two pages.
            Assert.Equal(2, fakturas.GetPageCount(new DateTime(2033, 3, 13), Faktura_Factory.FakturaGetType.Week, 1));

            var month = fakturas.GetFakturasByMonthAndYear(3, 2033);
            // The month list includes jan through its March part payment, and it includes unpaid
            // with payment id 0.
            Assert.Equal(new[] { jan, mar, late, unpaid }, month.Select(f => f.fldId));
            Assert.Equal((new DateTime(2033, 3, 25).ToShortDateString(), 0, "Faktura"), (month[3].fldDate, month[3].tblBetalingsid, month[3].fakturaType));
            // The year list has jan twice, once per payment, and also includes the invoice without
            // payments.
            Assert.Equal(new[] { late, jan, mar, jan, unpaid }, fakturas.GetFakturasByYear(2033).Select(f => f.fldId));
            var week = fakturas.GetFakturasByWeek(10, 2033);
            Assert.Equal(new[] { jan, mar }, week.Select(f => f.fldId));
            Assert.Equal(("Faktura", Visibility.Visible, 200m), (week[1].fakturaType, week[1].visible, week[1].fldIndbetalt));
            // jan is absent although its part payment falls on 9 March, and the 2034 invoice lies
            // outside the range.
            Assert.Equal(new[] { mar, late, unpaid }, fakturas.GetFakturasBetween2Dates(new DateTime(2033, 2, 1), new DateTime(2033, 3, 31)).Select(f => f.fldId));
        }

        [Fact]
        public void Job23_AnInvoicesPayments()
        {
            Betaling_factory betalinger = new Betaling_factory();
            // The whole amount is on credit, so the first payment is 0 with 900 left. The
            // later-dated payment is inserted first.
            int faktura = Faktura(0, new DateTime(2027, 9, 1), 900m, Kredit, rest: 900m);
            int second = Betaling(faktura, new DateTime(2027, 9, 20), 400m, 500m, Dankort);
            int third = Betaling(faktura, new DateTime(2027, 9, 10), 500m, 0m, Kontant);

            var list = betalinger.GetBetalingerByFakturaId(faktura);
            // Payments come back in insertion order, not in date order.
            Assert.Equal(new[] { "Kredit", "Dankort", "Kontant" }, list.Select(b => b.fldPayment));
            Assert.Equal((second, 400m, new DateTime(2027, 9, 20), faktura), (list[1].fldId, list[1].fldBeloeb, list[1].fldDate, list[1].tblFakturaid));
            tblBetaling newest = betalinger.GetNewestForFakturaId(faktura);
            // Newest means the last inserted payment, dated 10 September, even though 20 September
            // is later.
            Assert.Equal((third, Kontant, 500m, new DateTime(2027, 9, 10)), (newest.fldId, newest.fldPayment, newest.fldBeloeb, newest.fldDate));
            Assert.Equal((1, new DateTime(2027, 9, 20)), (betalinger.GetHighestDateForFakturaId(faktura).fldId, betalinger.GetHighestDateForFakturaId(faktura).fldDate));
            // An unknown invoice gives an object with id 0 instead of null.
            Assert.Equal(0, betalinger.GetHighestDateForFakturaId(-1).fldId);
            Assert.Equal("Dankort", betalinger.GetPaymentByBetalingsId(second));
            // An unknown payment id gives an empty string.
            Assert.Equal("", betalinger.GetPaymentByBetalingsId(-1));
        }

        [Fact]
        public void Job24_ADaysPayments()
        {
            DateTime day = new DateTime(2027, 10, 5);
            int customer = new customer_factory().Insert(new tblCustomer { fldName = "Kx24", fldPhone = "24242424" });
            int older = Faktura(customer, day.AddDays(-3), 240m, Kredit, rest: 240m);
            int payment = Betaling(older, day, 40m, 200m, Dankort);
            int simple = Faktura(0, day, 250m, Kontant);

            var list = new Betaling_factory().GetBetalingByFakturaDate(day);
            // Both payments fall on the day: the part payment and the simple invoice's first
            // payment, which was inserted right after it.
            Assert.Equal(new[] { payment, payment + 1 }, list.Select(f => f.fldId));
            // fldPrice is the invoice total of 240, shown beside 40 paid and 200 left.
            Assert.Equal(("Kx24", "24242424", "Dankort", 40m, 200m, 240m, Nr(older)), (list[0].fldName, list[0].fldPhone, list[0].fldPayment, list[0].fldIndbetalt, list[0].fldRestBetaling, list[0].fldPrice, list[0].fldFakturanr));
            // Without a customer, the row shows Simpel faktura, N/A and customer id 0.
            Assert.Equal(("Simpel faktura", "N/A", "Kontant", 0), (list[1].fldName, list[1].fldPhone, list[1].fldPayment, list[1].tblCustomerfldId));
        }

        [Fact]
        public void Job25_PaymentTypeByName()
        {
            Assert.Equal(Kredit, new payment_Factory().GetPaymentByName("Kredit"));
            // An unknown name gives 0, the same value the constructor treats as missing.
            Assert.Equal(0, new payment_Factory().GetPaymentByName("Bitcoin"));
        }
    }
}
