/*
 * Tests the shop and expense side of the Log data layer: accounts, categories, units, products,
 * sales with line items, cost centres and costs. Small helpers create each kind of row and assert
 * that Add returned null, and the tests then edit, read back, search and remove them. Removals are
 * tried while other rows still refer to the target, and again against a database that cannot be
 * reached. Both attempts must return an ArgumentException before the dependants are deleted and
 * the removal succeeds.
 */
using System;
using System.Data;
using System.Linq;
using Log;
using Process;
using Xunit;

namespace Log.Tests
{
    [Collection("Database")]
    public class ShopTests
    {
        private readonly DatabaseFixture fixture;
        private readonly Database db;
        /// <summary>
        /// A connection to a server that cannot be reached, used to check that Remove still returns
        /// an ArgumentException when the database is not available.
        /// </summary>
        private readonly Database unreachable;

        public ShopTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            db = fixture.Database;
            // Keeps the host part of fixture.Server before any comma, then appends ",1" as the
            // port, where no server is expected to answer. The database name and current user are
            // kept.
            unreachable = new Database(fixture.Server.Split(',')[0] + ",1", fixture.Name, Environment.UserName, "");
        }

        /// <summary>
        /// Creates a new category and unit when none are given. The description is built from the
        /// name, which later lets the description search find it.
        /// </summary>
        private Product NewProduct(string name, Category category = null, Unit unit = null, decimal price = 10)
        {
            category = category ?? NewCategory("Drinks");
            unit = unit ?? NewUnit("Bottle");
            Product product = new Product { Name = name, Price = price, Description = name + " description" };
            Assert.Null(Product.Add(db, product, category, unit));
            return product;
        }

        private Category NewCategory(string title)
        {
            Category category = new Category { Title = title };
            Assert.Null(Category.Add(db, category));
            return category;
        }

        private Unit NewUnit(string title)
        {
            Unit unit = new Unit { Title = title };
            Assert.Null(Unit.Add(db, unit));
            return unit;
        }

        /// <summary>
        /// Costs are dated day days from today and tied to both a cost centre and an account.
        /// Either link blocks that row's removal while the cost exists.
        /// </summary>
        private Cost NewCost(CostCenter center, Account account, int day, string description, decimal price = 40)
        {
            Cost cost = new Cost { Date = DatabaseFixture.Day(day), Price = price, Description = description };
            Assert.Null(Cost.Add(db, cost, center, account));
            return cost;
        }

        private CostCenter NewCostCenter(string title)
        {
            CostCenter center = new CostCenter { Title = title };
            Assert.Null(CostCenter.Add(db, center));
            return center;
        }

        /// <summary>
        /// Limits a result table to this test's costs, so other costs in the shared table do not
        /// affect the asserts.
        /// </summary>
        private static int[] CostIds(DataTable table, params Cost[] among)
        {
            return DatabaseFixture.Among(table, "CostId", among.Select(c => c.CostId).ToArray());
        }

        [Fact]
        public void AccountAddEditListAndRemoveRefusedWhileACostUsesIt()
        {
            Account account = fixture.NewAccount("Bank");
            Assert.NotEqual(0, account.AccountId);
            account.Title = "Main bank";
            Assert.Null(Account.Edit(db, account));
            Assert.Equal("Main bank", Account.GetById(db, account.AccountId).Title);
            Assert.Contains(Account.GetList(db), a => a.AccountId == account.AccountId);

            Cost cost = NewCost(NewCostCenter("Repairs"), account, 0, "Paint");
            // The cost keeps the account in use, so removal is refused. Removal against the
            // unreachable database is refused as well.
            Assert.IsType<ArgumentException>(Account.Remove(db, account));
            Assert.IsType<ArgumentException>(Account.Remove(unreachable, account));

            // Once the cost is gone, the same account can be removed and no longer reads back.
            Assert.Null(Cost.Remove(db, cost));
            Assert.Null(Account.Remove(db, account));
            Assert.Null(Account.GetById(db, account.AccountId));
        }

        [Fact]
        public void CategoryAndUnitAreRefusedRemovalWhileAProductUsesThem()
        {
            Category category = NewCategory("Snacks");
            Unit unit = NewUnit("Pack");
            category.Title = "Food";
            unit.Title = "Box";
            Assert.Null(Category.Edit(db, category));
            Assert.Null(Unit.Edit(db, unit));
            Assert.Equal("Food", Category.GetById(db, category.CategoryId).Title);
            Assert.Equal("Box", Unit.GetById(db, unit.UnitId).Title);
            Assert.Contains(Category.GetList(db), c => c.CategoryId == category.CategoryId);
            Assert.Contains(Unit.GetList(db), u => u.UnitId == unit.UnitId);
            // The product is what blocks the removals below. It must be deleted first for the
            // category and unit to go.
            Product product = NewProduct("Chips", category, unit);

            Assert.IsType<ArgumentException>(Category.Remove(db, category));
            Assert.IsType<ArgumentException>(Unit.Remove(db, unit));
            Assert.IsType<ArgumentException>(Category.Remove(unreachable, category));
            Assert.IsType<ArgumentException>(Unit.Remove(unreachable, unit));

            Assert.Null(Product.Remove(db, product));
            Assert.Null(Category.Remove(db, category));
            Assert.Null(Unit.Remove(db, unit));
            Assert.Null(Category.GetById(db, category.CategoryId));
            Assert.Null(Unit.GetById(db, unit.UnitId));
        }

        [Fact]
        public void ProductAddEditLookupsAndSearch()
        {
            Category category = NewCategory("Supplements");
            Unit unit = NewUnit("Can");
            Product product = NewProduct("Whey", category, unit, 120);
            Product other = NewProduct("Creatine", category, NewUnit("Jar"));
            Assert.NotEqual(0, product.ProductId);

            product.Name = "Whey protein";
            product.Price = 130.25m;
            Assert.Null(Product.Edit(db, product, category, unit));
            Product read = Product.GetById(db, product.ProductId);
            Assert.Equal(new object[] { "Whey protein", 130.25m, "Whey description" }, new object[] { read.Name, read.Price, read.Description });
            Assert.Equal(category.CategoryId, read.GetCategory(db).CategoryId);
            Assert.Equal(unit.UnitId, read.GetUnit(db).UnitId);

            // Each NewCategory call makes a new category row, so listing by this category returns
            // exactly these two products, in the order they were added.
            Assert.Equal(new[] { product.ProductId, other.ProductId }, Product.GetList(db, category).Select(p => p.ProductId));
            // No Among filter is needed here, because every search below is narrowed to this
            // test's own category.
            Func<DataTable, int[]> ids = t => t.AsEnumerable().Select(r => r.Field<int>("ProductId")).ToArray();
            // "Whey prot" matches the edited name "Whey protein", so the name filter is a partial
            // match.
            Assert.Equal(new[] { product.ProductId }, ids(Product.GetProducts(db, 0, "Whey prot", category)));
            Assert.Equal(new[] { other.ProductId }, ids(Product.GetProducts(db, 0, null, category, null, "Creatine desc")));
            Assert.Equal(new[] { product.ProductId }, ids(Product.GetProducts(db, 0, null, category, unit)));
            // The search result joins the category, exposing its title as CategoryTitle.
            Assert.Equal("Supplements", Product.GetProducts(db, product.ProductId).Rows[0].Field<string>("CategoryTitle"));
        }

        [Fact]
        public void SaleWithLineItemsAndItsRemoval()
        {
            Member member = fixture.NewMember("Buyer");
            Product water = NewProduct("Water");
            Product juice = NewProduct("Juice");
            Sale sale = new Sale { Date = Date.Now(), Time = new Time(18, 30, 0), Cost = 50, Discount = 5 };
            Assert.Null(Sale.Add(db, sale, member));
            Assert.NotEqual(0m, sale.SaleId);
            // Count 2 at cost 20. The Count and Cost asserts below read these two values back.
            SaleLineItem first = new SaleLineItem(2, 20);
            Assert.Null(SaleLineItem.Add(db, sale, first, water));
            Assert.Null(SaleLineItem.Add(db, sale, new SaleLineItem(1, 30), juice));

            Assert.Equal(new[] { 2, 1 }, SaleLineItem.GetList(db, sale).Select(i => i.Count));
            Assert.Equal(20m, SaleLineItem.GetById(db, first.SaleLineItemId).Cost);
            Assert.Equal(water.ProductId, SaleLineItem.GetById(db, first.SaleLineItemId).GetProduct(db).ProductId);
            Sale read = Sale.GetById(db, sale.SaleId);
            Assert.Equal(new object[] { 50m, 5m, Date.Now().ToString(), "18:30:00" },
                new object[] { read.Cost, read.Discount, read.Date.ToString(), read.Time.ToString() });
            Assert.Equal(member.MemberId, read.GetMember(db).MemberId);
            // A product referenced by a line item cannot be removed, so a non-null error comes
            // back.
            Assert.NotNull(Product.Remove(db, water));

            // Removing the sale also removes its line items. GetList then returns null, not an
            // empty list, and water can finally be removed.
            Assert.Null(Sale.Remove(db, sale));
            Assert.Null(Sale.GetById(db, sale.SaleId));
            Assert.Null(SaleLineItem.GetList(db, sale));
            Assert.Null(Product.Remove(db, water));
        }

        [Fact]
        public void GetSalesFilters()
        {
            Member man = fixture.NewMember(fixture.Unique("Hamid"), true, m => m.LastName = fixture.Unique("Hosseini"));
            Member woman = fixture.NewMember(fixture.Unique("Nazanin"), false);
            // Sales with no cost or discount, split so each filter below keeps a different subset:
            // by member, gender, card, name, start date and end date.
            Sale old = new Sale { Date = DatabaseFixture.Day(-10), Time = new Time(9, 0, 0) };
            Sale recent = new Sale { Date = DatabaseFixture.Day(0), Time = new Time(9, 0, 0) };
            Sale hers = new Sale { Date = DatabaseFixture.Day(0), Time = new Time(9, 0, 0) };
            Sale.Add(db, old, man);
            Sale.Add(db, recent, man);
            Sale.Add(db, hers, woman);
            Sale[] all = { old, recent, hers };
            Func<DataTable, decimal[]> ids = t => DatabaseFixture.Among(t, "SaleId", all.Select(s => s.SaleId).ToArray());

            Assert.Equal(new[] { old.SaleId, recent.SaleId }, ids(Sale.GetSales(db, 0, man.MemberId)));
            Assert.Equal(new[] { hers.SaleId }, ids(Sale.GetSales(db, 0, 0, new Gender(false))));
            Assert.Equal(new[] { hers.SaleId }, ids(Sale.GetSales(db, 0, 0, null, woman.CardId)));
            Assert.Equal(new[] { old.SaleId, recent.SaleId }, ids(Sale.GetSales(db, 0, 0, null, null, man.FirstName, man.LastName)));
            // The seventh argument is a lower date bound: day -1 keeps the two sales from today.
            Assert.Equal(new[] { recent.SaleId, hers.SaleId }, ids(Sale.GetSales(db, 0, 0, null, null, null, null, DatabaseFixture.Day(-1))));
            // The eighth argument is an upper date bound: day -1 keeps only the sale from day -10.
            Assert.Equal(new[] { old.SaleId }, ids(Sale.GetSales(db, 0, 0, null, null, null, null, null, DatabaseFixture.Day(-1))));
        }

        [Fact]
        public void CostCenterAndCosts()
        {
            CostCenter center = NewCostCenter("Cleaning");
            Assert.NotEqual(0, center.CostCenterId);
            center.Title = "Cleaning and care";
            Assert.Null(CostCenter.Edit(db, center));
            Assert.Equal("Cleaning and care", CostCenter.GetById(db, center.CostCenterId).Title);
            Assert.Contains(CostCenter.GetList(db), c => c.CostCenterId == center.CostCenterId);
            Account cash = fixture.NewAccount("Cash");
            Account bank = fixture.NewAccount("Bank account");
            Cost soap = NewCost(center, cash, -10, "Soap");
            Cost mop = NewCost(center, bank, 0, "Mop and bucket");
            Assert.NotEqual(0, soap.CostId);

            soap.Price = 55.5m;
            soap.Description = "Soap and towels";
            // Edit also moves soap from cash to bank, so both costs share bank in the account
            // filter below.
            Assert.Null(Cost.Edit(db, soap, center, bank));
            Cost read = Cost.GetById(db, soap.CostId);
            Assert.Equal(new object[] { 55.5m, "Soap and towels", DatabaseFixture.Day(-10).ToString() },
                new object[] { read.Price, read.Description, read.Date.ToString() });
            Assert.Equal(center.CostCenterId, read.GetCostCenter(db).CostCenterId);
            Assert.Equal(bank.AccountId, read.GetAccount(db).AccountId);

            // The fourth argument is the end date and keeps soap from day -10. The third, on the
            // next line, is the start date and keeps mop from today.
            Assert.Equal(new[] { soap.CostId }, CostIds(Cost.GetCosts(db, 0, null, DatabaseFixture.Day(-1)), soap, mop));
            Assert.Equal(new[] { mop.CostId }, CostIds(Cost.GetCosts(db, 0, DatabaseFixture.Day(-1)), soap, mop));
            Assert.Equal(new[] { soap.CostId, mop.CostId }, CostIds(Cost.GetCosts(db, 0, null, null, bank, center), soap, mop));
            // "bucket" matches inside "Mop and bucket", so the description filter is a partial
            // match.
            Assert.Equal(new[] { mop.CostId }, CostIds(Cost.GetCosts(db, 0, null, null, null, center, "bucket"), soap, mop));
            // The cost centre cannot be removed while soap and mop use it, whether or not the
            // database can be reached.
            Assert.IsType<ArgumentException>(CostCenter.Remove(db, center));
            Assert.IsType<ArgumentException>(CostCenter.Remove(unreachable, center));

            Assert.Null(Cost.Remove(db, soap));
            Assert.Null(Cost.Remove(db, mop));
            Assert.Null(Cost.GetById(db, soap.CostId));
            Assert.Null(CostCenter.Remove(db, center));
            Assert.Null(CostCenter.GetById(db, center.CostCenterId));
        }
    }
}
