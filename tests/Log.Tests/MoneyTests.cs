/*
 * Exercises the money side of the Log data layer against a live database: transactions, visitor
 * tickets, member balances and ledgers, member searches, and the refusal to remove rows that other
 * rows still use. Each test creates its own rows through DatabaseFixture and the helpers below,
 * then reads them back through the static Add, GetById, Edit, Remove and search methods. Those
 * methods report failure by returning an exception instead of throwing, so every successful call
 * is asserted as a null return. The database is shared, so rows from other tests can appear in any
 * search. Results are therefore narrowed with DatabaseFixture.Among, unique names or unique rows,
 * which keeps the expected id lists exact.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Log;
using Process;
using Xunit;

namespace Log.Tests
{
    /// <summary>
    /// xUnit gives every class in the "Database" collection the same DatabaseFixture instance and
    /// does not run those classes in parallel, so tests never write to the shared database at the
    /// same moment.
    /// </summary>
    [Collection("Database")]
    public class MoneyTests
    {
        private readonly DatabaseFixture fixture;
        /// <summary>
        /// Shortcut to the fixture's connection; every Add, Get and Remove below goes through it.
        /// </summary>
        private readonly Database db;

        public MoneyTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            db = fixture.Database;
        }

        /// <summary>
        /// Adds a transaction dated day days from today at 10:30, with its type name as the
        /// description, which the read-back at the Payment check relies on. A fresh "Cashier" user
        /// is created when none is passed. Add must return null, and it fills TransactionId on the
        /// object it is given.
        /// </summary>
        private Transaction NewTransaction(Member member, Account account, Transaction.Transaction_Type type, int price, int day, User user = null)
        {
            Transaction transaction = new Transaction { Price = price, Type = type, Date = DatabaseFixture.Day(day), Time = new Time(10, 30, 0), Description = type.ToString() };
            Assert.Null(Transaction.Add(db, transaction, member, user ?? fixture.NewUser("Cashier"), account));
            return transaction;
        }

        /// <summary>
        /// Every ticket gets a unique CardId, so GetByCardId can only find this one. Number 2, cost
        /// 80 and discount 10 are fixed, which lets the read-back test compare literal values.
        /// </summary>
        private Ticket NewTicket(string fullName, bool man, User user, Planning planning, Account account, int day = 0)
        {
            Ticket ticket = new Ticket
            {
                CardId = fixture.Unique("ticket"), Gender = new Gender(man), FullName = fullName, Mobile = Phone.Parse("0911"),
                Number = 2, Cost = 80, Discount = 10, Date = DatabaseFixture.Day(day), Time = new Time(16, 0, 0)
            };
            Assert.Null(Ticket.Add(db, ticket, user, planning, account));
            return ticket;
        }

        /// <summary>
        /// Keeps only the MemberId values of the given members, so other members in the shared
        /// table cannot change the expected array.
        /// </summary>
        private static int[] MemberIds(DataTable table, params Member[] among)
        {
            return DatabaseFixture.Among(table, "MemberId", among.Select(m => m.MemberId).ToArray());
        }

        [Fact]
        public void TransactionAddGetEditTotalsAndRemove()
        {
            Member member = fixture.NewMember("Payer");
            Account cash = fixture.NewAccount("Till"), bank = fixture.NewAccount("Bank transfer");
            Transaction payment = NewTransaction(member, cash, Transaction.Transaction_Type.Payment, 300, 0);
            Transaction receipt = NewTransaction(member, cash, Transaction.Transaction_Type.Receipt, 40, 0);
            // A non-zero id proves Add wrote the generated key back into the object.
            Assert.NotEqual(0m, payment.TransactionId);
            Assert.Equal(cash.AccountId, payment.GetAccount(db).AccountId);

            Transaction read = Transaction.GetById(db, payment.TransactionId);
            // Time comes back formatted as "10:30:00", and Description is the type name set by
            // NewTransaction.
            Assert.Equal(new object[] { Transaction.Transaction_Type.Payment, 300, cash.AccountId, "10:30:00", "Payment" },
                new object[] { read.Type, read.Price, read.AccountId, read.Time.ToString(), read.Description });
            Assert.Equal(Transaction.Transaction_Type.Receipt, Transaction.GetById(db, receipt.TransactionId).Type);
            Assert.Equal(member.MemberId, read.GetMember(db).MemberId);
            // Totals are per member and per type: the 300 payment and the 40 receipt are summed
            // separately.
            Assert.Equal(300, Transaction.GetTotalPayments(db, member));
            Assert.Equal(40, Transaction.GetTotalReceipts(db, member));

            read.Price = 350;
            // Edit takes the account as an argument, so passing bank moves the transaction off
            // cash, as the next asserts confirm.
            Assert.Null(Transaction.Edit(db, read, fixture.NewUser("Manager"), bank));
            Transaction edited = Transaction.GetById(db, payment.TransactionId);
            Assert.Equal(350, edited.Price);
            Assert.Equal(bank.AccountId, edited.GetAccount(db).AccountId);

            // After removal, GetById returns null and the payment total drops from 350 to 0.
            Assert.Null(Transaction.Remove(db, payment));
            Assert.Null(Transaction.GetById(db, payment.TransactionId));
            Assert.Equal(0, Transaction.GetTotalPayments(db, member));
        }

        [Fact]
        public void GetTransactionsFilters()
        {
            // Unique first and last names let the name search below match only this member's
            // transactions.
            Member man = fixture.NewMember(fixture.Unique("Kaveh"), true, m => m.LastName = fixture.Unique("Karimi"));
            Member woman = fixture.NewMember(fixture.Unique("Shirin"), false);
            Account cash = fixture.NewAccount("Cash desk"), bank = fixture.NewAccount("Card reader");
            Transaction old = NewTransaction(man, cash, Transaction.Transaction_Type.Payment, 100, -10);
            Transaction refund = NewTransaction(man, bank, Transaction.Transaction_Type.Receipt, 20, 0);
            Transaction hers = NewTransaction(woman, cash, Transaction.Transaction_Type.Payment, 50, 0);
            Transaction[] all = { old, refund, hers };
            // Maps a result table to the ids of this test's three transactions, so the asserts
            // ignore every other row in the shared table.
            Func<DataTable, decimal[]> ids = t => DatabaseFixture.Among(t, "TransactionId", all.Select(x => x.TransactionId).ToArray());

            Assert.Equal(new[] { old.TransactionId, refund.TransactionId }, ids(Transaction.GetTransactions(db, man.MemberId)));
            // A member id of 0 does not limit results to one member here, so the search falls to
            // the card id.
            Assert.Equal(new[] { hers.TransactionId }, ids(Transaction.GetTransactions(db, 0, woman.CardId)));
            Assert.Equal(new[] { old.TransactionId, refund.TransactionId }, ids(Transaction.GetTransactions(db, 0, null, man.FirstName, man.LastName)));
            Assert.Equal(new[] { hers.TransactionId }, ids(Transaction.GetTransactions(db, ObjGender: new Gender(false))));
            Assert.Equal(new[] { refund.TransactionId }, ids(Transaction.GetTransactions(db, ObjAccount: bank)));
            Assert.Equal(new[] { refund.TransactionId }, ids(Transaction.GetTransactions(db, ObjTransaction_Type: Transaction.Transaction_Type.Receipt)));
            // DateOut is an upper bound: day -1 keeps the payment from day -10 and drops the two
            // from today.
            Assert.Equal(new[] { old.TransactionId }, ids(Transaction.GetTransactions(db, DateOut: DatabaseFixture.Day(-1))));
            // StartDate is a lower bound: day -1 keeps today's refund and the woman's payment.
            Assert.Equal(new[] { refund.TransactionId, hers.TransactionId }, ids(Transaction.GetTransactions(db, StartDate: DatabaseFixture.Day(-1))));
        }

        [Fact]
        public void TicketAddGetLoginLogoutAndRemove()
        {
            User seller = fixture.NewUser("Seller");
            Planning planning = fixture.NewPlanning(fixture.NewSalon("Ticket salon"));
            Account account = fixture.NewAccount("Ticket desk");
            Ticket ticket = NewTicket("Visitor One", false, seller, planning, account);
            Assert.NotEqual(0m, ticket.TicketId);

            Ticket read = Ticket.GetById(db, ticket.TicketId);
            // A new ticket starts with status None. The mobile "0911" round-trips through
            // Phone.Parse and ToString unchanged.
            Assert.Equal(new object[] { "Visitor One", false, "0911", 2, 80m, 10m, DatabaseFixture.Day(0).ToString(), "16:00:00", Ticket.TicketStatus.None },
                new object[] { read.FullName, read.Gender.ToBoolean(), read.Mobile.ToString(), read.Number, read.Cost, read.Discount, read.Date.ToString(), read.Time.ToString(), read.Status });
            Assert.Equal(ticket.TicketId, Ticket.GetByCardId(db, ticket.CardId).TicketId);
            Assert.Equal(planning.PlanningId, read.GetPlanning(db).PlanningId);
            Assert.Equal(account.AccountId, read.GetAccount(db).AccountId);
            Assert.Equal(seller.UserName, read.GetUser(db).UserName);

            // Setting a login date and time, then saving, is what moves the status to Login.
            read.LoginDate = Date.Now();
            read.LoginTime = new Time(16, 5, 0);
            Assert.Null(Ticket.Edit(db, read, seller, planning, account));
            Assert.Equal(Ticket.TicketStatus.Login, Ticket.GetById(db, ticket.TicketId).Status);
            // Adding a logout time moves the status to Logout. This Edit passes no user, planning
            // or account, and the next assert shows the earlier links are kept.
            read.LogoutTime = new Time(17, 45, 0);
            Assert.Null(Ticket.Edit(db, read));
            Ticket left = Ticket.GetById(db, ticket.TicketId);
            Assert.Equal(Ticket.TicketStatus.Logout, left.Status);
            Assert.Equal(new object[] { planning.PlanningId, account.AccountId, seller.UserName },
                new object[] { left.GetPlanning(db).PlanningId, left.GetAccount(db).AccountId, left.GetUser(db).UserName });
            // The login date saved at the first edit survives the second edit.
            Assert.Equal(Date.Now().ToString(), left.LoginDate.ToString());

            Assert.Null(Ticket.Remove(db, ticket));
            Assert.Null(Ticket.GetById(db, ticket.TicketId));
        }

        [Fact]
        public void GetTicketsFilters()
        {
            User seller = fixture.NewUser("Booth");
            Salon salon = fixture.NewSalon("Visitors salon");
            // Unique sport and coach names let the Sport and Coach filters pick one planning each.
            Planning pool = fixture.NewPlanning(salon, fixture.Unique("Pool"), fixture.Unique("Lifeguard"));
            Planning gym = fixture.NewPlanning(salon, fixture.Unique("Gym"), fixture.Unique("Trainer"));
            Account account = fixture.NewAccount("Booth till");
            string name = fixture.Unique("Guest");
            Ticket old = NewTicket(name + " old", true, seller, pool, account, -10);
            Ticket hers = NewTicket(name + " her", false, seller, gym, account);
            Ticket[] all = { old, hers };
            Func<DataTable, decimal[]> ids = t => DatabaseFixture.Among(t, "TicketId", all.Select(x => x.TicketId).ToArray());

            // The fifth argument is a full-name filter that matches both tickets, because both
            // names begin with the shared unique prefix.
            Assert.Equal(new[] { old.TicketId, hers.TicketId }, ids(Ticket.GetTickets(db, null, null, null, 0, name)));
            Assert.Equal(new[] { hers.TicketId }, ids(Ticket.GetTickets(db, new Gender(false), FullName: name)));
            // DateOut day -1 is an upper bound and keeps only the ticket from day -10. The
            // positional day -1 on the next line is a lower bound and keeps only today's ticket.
            Assert.Equal(new[] { old.TicketId }, ids(Ticket.GetTickets(db, null, DateOut: DatabaseFixture.Day(-1), Account: account)));
            Assert.Equal(new[] { hers.TicketId }, ids(Ticket.GetTickets(db, null, DatabaseFixture.Day(-1), Account: account)));
            Assert.Equal(new[] { old.TicketId }, ids(Ticket.GetTickets(db, null, Sport: pool.Sport)));
            Assert.Equal(new[] { hers.TicketId }, ids(Ticket.GetTickets(db, null, Coach: gym.Coach)));
            Assert.Equal(new[] { hers.TicketId }, ids(Ticket.GetTickets(db, null, Planning: gym)));
            Assert.Equal(new[] { old.TicketId }, ids(Ticket.GetTickets(db, null, TicketId: old.TicketId)));
        }

        [Fact]
        public void GetDebtorAndTheLedgerAgree()
        {
            Member member = fixture.NewMember("Ledger");
            Account account = fixture.NewAccount("Ledger account");
            // The register here contributes the 400 less 50 that appears as 350 on the first
            // ledger row.
            Register register = fixture.NewRegister(member, fixture.NewPlanning(fixture.NewSalon("Ledger salon")), -10, 20, 10, 400, 50);
            Sale sale = new Sale { Date = DatabaseFixture.Day(-5), Time = new Time(12, 0, 0), Cost = 100, Discount = 10 };
            Assert.Null(Sale.Add(db, sale, member));
            NewTransaction(member, account, Transaction.Transaction_Type.Payment, 300, -3);
            NewTransaction(member, account, Transaction.Transaction_Type.Receipt, 20, -1);

            // 350 from the register plus the sale's 100 less 10 discount, minus the 300 payment,
            // plus the 20 receipt, leaves the member owing 160.
            Assert.Equal(350m + 90m - 300m + 20m, Member.GetDebtor(db, member));

            // One ledger row per dated entry in date order, each carrying the running balance.
            List<Ledger> ledger = Member.GetLedger(db, member);
            Assert.Equal(new[] { DatabaseFixture.Day(-10), DatabaseFixture.Day(-5), DatabaseFixture.Day(-3), DatabaseFixture.Day(-1) }.Select(d => d.ToString()),
                ledger.Select(l => l.Date));
            // Running balance traced: 350 after the register, 440 after the sale, 140 after the
            // payment, 160 after the receipt.
            Assert.Equal(new[] { 350m, 440m, 140m, 160m }, ledger.Select(l => l.Remained));
            // Only the payment row has a Creditor amount. Receipts and charges leave Creditor at
            // 0.
            Assert.Equal(new[] { 0m, 0m, 300m, 0m }, ledger.Select(l => l.Creditor));
        }

        [Fact]
        public void GetMembersByWhoTheMembersAre()
        {
            string token = fixture.Unique("Search");
            Presentation presentation = new Presentation { Title = token };
            Presentation.Add(db, presentation);
            // Add does not give back the new id, so the presentation is reloaded by its unique
            // title to get PresentationId.
            presentation = Presentation.GetList(db).Single(p => p.Title == token);
            Member a = fixture.NewMember(token + " Ali", true, m => { m.JobTitle = "Engineer"; m.Reagent = "Neighbour"; m.GroupID = 9; m.PresentationID = presentation.PresentationId; });
            Member b = fixture.NewMember(token + " Bita", false, m => m.LastName = token + "Rad");

            // Both members' first names start with token, so a FirstName search for token finds
            // both.
            Assert.Equal(new[] { a.MemberId, b.MemberId }, MemberIds(Member.GetMembers(db, FirstName: token), a, b));
            Assert.Equal(new[] { b.MemberId }, MemberIds(Member.GetMembers(db, b.MemberId), a, b));
            Assert.Equal(new[] { b.MemberId }, MemberIds(Member.GetMembers(db, FirstName: token, Gender: new Gender(false)), a, b));
            Assert.Equal(new[] { a.MemberId }, MemberIds(Member.GetMembers(db, CardId: a.CardId), a, b));
            Assert.Equal(new[] { b.MemberId }, MemberIds(Member.GetMembers(db, LastName: token + "Rad"), a, b));
            // "Engine" matches "Engineer", so JobTitle is a partial match, not an exact one.
            Assert.Equal(new[] { a.MemberId }, MemberIds(Member.GetMembers(db, FirstName: token, JobTitle: "Engine"), a, b));
            Assert.Equal(new[] { a.MemberId }, MemberIds(Member.GetMembers(db, FirstName: token, Reagent: "Neighbour"), a, b));
            // The group filter compares only GroupId, so a bare Group with GroupId 9 is enough.
            Assert.Equal(new[] { a.MemberId }, MemberIds(Member.GetMembers(db, FirstName: token, Group: new Group { GroupId = 9 }), a, b));
            Assert.Equal(new[] { a.MemberId }, MemberIds(Member.GetMembers(db, Presentation: presentation), a, b));
        }

        [Fact]
        public void GetMembersByDates()
        {
            string token = fixture.Unique("Dates");
            // The three members differ only in birthday, marriage date and ExpirationDate, so each
            // filter below separates them by one field.
            Member a = fixture.NewMember(token, true, m => { m.BirthDay = new Date(1370, 5, 20); m.MarriageDate = new Date(1392, 3, 15); m.ExpirationDate = DatabaseFixture.Day(30); });
            Member b = fixture.NewMember(token, true, m => { m.BirthDay = new Date(1375, 5, 20); m.ExpirationDate = DatabaseFixture.Day(-30); });
            Member c = fixture.NewMember(token, true, m => m.BirthDay = new Date(1370, 8, 1));
            fixture.NewRegister(a, fixture.NewPlanning(fixture.NewSalon("Dates salon")), -10, 5);
            Func<DataTable, int[]> ids = t => MemberIds(t, a, b, c);

            // A range in a year none of them was born in still returns a and b, both born on month
            // 5 day 20, so the match follows month and day.
            Assert.Equal(new[] { a.MemberId, b.MemberId }, ids(Member.GetMembers(db, FirstName: token, StartBirthDay: new Date(1403, 5, 20), EndBirthDay: new Date(1403, 5, 20))));
            // A full-year range for 1370 returns a and c, the two born in that year, and not b,
            // who shares a's month and day.
            Assert.Equal(new[] { a.MemberId, c.MemberId }, ids(Member.GetMembers(db, FirstName: token, StartBirthDay: new Date(1370, 1, 1), EndBirthDay: new Date(1370, 12, 29))));
            // With these bounds no birthday restriction applies, and all three members come back.
            Assert.Equal(new[] { a.MemberId, b.MemberId, c.MemberId }, ids(Member.GetMembers(db, FirstName: token, StartBirthDay: Date.Parse(""), EndBirthDay: new Date())));
            // Only b, born in 1375, falls after a 1372 start with an empty end.
            Assert.Equal(new[] { b.MemberId }, ids(Member.GetMembers(db, FirstName: token, StartBirthDay: new Date(1372, 1, 1), EndBirthDay: new Date())));
            // Marriage date matches a by month and day although the filter year differs from the
            // stored one.
            Assert.Equal(new[] { a.MemberId }, ids(Member.GetMembers(db, FirstName: token, MarriageDate: new Date(1404, 3, 15))));
            // The insurance range is compared with ExpirationDate: b's day -30 lies between day
            // -40 and day -20.
            Assert.Equal(new[] { b.MemberId }, ids(Member.GetMembers(db, FirstName: token, StartInsuranceDate: DatabaseFixture.Day(-40), EndInsuranceDate: DatabaseFixture.Day(-20))));
            // Valid picks only a, whose ExpirationDate is in the future. b, which has expired, and
            // c, which has no date, count as Invalid.
            Assert.Equal(new[] { a.MemberId }, ids(Member.GetMembers(db, FirstName: token, InsuranceStatus: Member.InsuranceStatus.Valid)));
            Assert.Equal(new[] { b.MemberId, c.MemberId }, ids(Member.GetMembers(db, FirstName: token, InsuranceStatus: Member.InsuranceStatus.Invalid)));
            // Only a has a Register, which ends at day 5, inside the day 0 to day 10 window. A
            // start at day 6 excludes it.
            Assert.Equal(new[] { a.MemberId }, ids(Member.GetMembers(db, FirstName: token, ExpireStartDate: DatabaseFixture.Day(0), ExpireEndDate: DatabaseFixture.Day(10))));
            Assert.Empty(ids(Member.GetMembers(db, FirstName: token, ExpireStartDate: DatabaseFixture.Day(6))));
            // All three members match a today-only range, and none match from tomorrow on,
            // although only a has a Register starting day -10.
            Assert.Equal(new[] { a.MemberId, b.MemberId, c.MemberId }, ids(Member.GetMembers(db, FirstName: token, RegisterStartDate: DatabaseFixture.Day(0), RegisterEndDate: DatabaseFixture.Day(0))));
            Assert.Empty(ids(Member.GetMembers(db, FirstName: token, RegisterStartDate: DatabaseFixture.Day(1))));
        }

        [Fact]
        public void GetMembersByBalanceRegistrationAndPlanning()
        {
            string token = fixture.Unique("Status");
            Account account = fixture.NewAccount("Status account");
            Planning planning = fixture.NewPlanning(fixture.NewSalon("Status salon"));
            Member owes = fixture.NewMember(token);
            Member owed = fixture.NewMember(token);
            Member even = fixture.NewMember(token);
            // Only owes gets a Register, which spans today with a charge. Only owed gets a payment
            // of 30. even gets nothing.
            fixture.NewRegister(owes, planning, -5, 5, 10, 200);
            NewTransaction(owed, account, Transaction.Transaction_Type.Payment, 30, 0);
            Func<DataTable, int[]> ids = t => MemberIds(t, owes, owed, even);

            // A charge with no payment makes a debtor, a payment with no charge makes a creditor,
            // and nothing at all is Normal.
            Assert.Equal(new[] { owes.MemberId }, ids(Member.GetMembers(db, FirstName: token, AccountStatus: Member.AccountStatus.Debtor)));
            Assert.Equal(new[] { owed.MemberId }, ids(Member.GetMembers(db, FirstName: token, AccountStatus: Member.AccountStatus.Creditor)));
            Assert.Equal(new[] { even.MemberId }, ids(Member.GetMembers(db, FirstName: token, AccountStatus: Member.AccountStatus.Normal)));
            // Valid registration requires a Register covering today, which only owes has.
            Assert.Equal(new[] { owes.MemberId }, ids(Member.GetMembers(db, FirstName: token, RegisterStatus: Member.RegisterStatus.Valid)));
            Assert.Equal(new[] { owed.MemberId, even.MemberId }, ids(Member.GetMembers(db, FirstName: token, RegisterStatus: Member.RegisterStatus.Invalid)));
            Assert.Equal(new[] { owes.MemberId }, ids(Member.GetMembers(db, FirstName: token, Planning: planning)));
            // The Debtor column carries a text label, not a number, for a member who owes.
            Assert.Equal("بدهکار", Member.GetMembers(db, owes.MemberId).Rows[0].Field<string>("Debtor"));
        }

        [Fact]
        public void PresentationAndAccountRemovalsAreRefusedWhileInUse()
        {
            string title = fixture.Unique("Named");
            Presentation.Add(db, new Presentation { Title = title });
            Presentation presentation = Presentation.GetList(db).Single(p => p.Title == title);
            fixture.NewMember("Named by", true, m => m.PresentationID = presentation.PresentationId);
            Account withTransaction = fixture.NewAccount("Used by a transaction");
            Account withTicket = fixture.NewAccount("Used by a ticket");
            NewTransaction(fixture.NewMember("Client"), withTransaction, Transaction.Transaction_Type.Payment, 10, 0);
            NewTicket("Guest", true, fixture.NewUser("Clerk"), fixture.NewPlanning(fixture.NewSalon("Refusal salon")), withTicket);

            // Each Remove returns an ArgumentException while a member, a transaction or a ticket
            // still points at the row.
            Assert.IsType<ArgumentException>(Presentation.Remove(db, presentation));
            Assert.IsType<ArgumentException>(Account.Remove(db, withTransaction));
            Assert.IsType<ArgumentException>(Account.Remove(db, withTicket));
            // The refused removal leaves the presentation in place.
            Assert.NotNull(Presentation.GetById(db, presentation.PresentationId));
        }
    }
}
