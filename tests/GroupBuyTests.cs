/*
 * Drives the group-buy pages through a logged-in Browser against the shared Site database. Product
 * and SignUp insert rows straight into the tables. Each test then requests the deposit page (Pay)
 * or the balance-order page (Order) and checks both the returned HTML and the rows the page wrote
 * or left alone. Every test creates its own products and finds rows by their new ids, since other
 * tests in the "Site" collection write to the same tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace EvreTix.Tests
{
    [Collection("Site")]
    public class GroupBuyTests
    {
        /// <summary>
        /// Order ends in "id=", so a sign-up id is appended directly to build the link.
        /// </summary>
        const string Pay = "/EvreTix.WebSite/User/colonepay.aspx", Order = "/ColoneOrderCart.aspx?id=";
        /// <summary>
        /// Windows are "start|end" strings. Open runs to 2099, so the current time falls inside it;
        /// Closed ended in 2020, so the window is already over.
        /// </summary>
        const string Open = "2020-01-01 00:00:00|2099-12-31 23:59:59", Closed = "2020-01-01 00:00:00|2020-12-31 23:59:59";

        /// <summary>A new group-buy product (window "start|end"), with price tiers "num:price,...".</summary>
        static long Product(string window, int sold = 0, string tiers = "")
        {
            // The fixed values are what the asserts build on: LinPrice 500, ColoneDeposit 100 per
            // unit and Integral 7. For example, Num=3 gives a 300 deposit, and with no tiers the
            // balance is 500 - 100 = 400. The window is concatenated into the SQL, so it must not
            // contain a quote. The same command returns the new rowid.
            long id = (long)Site.Scalar("INSERT INTO ZL_Commodities (Proname, ProClass, Stock, JisuanFs, LinPrice, ColonelTime, ColoneDeposit, Sold, Integral) VALUES ('团购测试品', 1, 10, 1, 500, '"
                + window + "', 100, " + sold + ", 7); SELECT last_insert_rowid()");
            // Each "num:price" becomes "num, price" in VALUES; an empty tiers string adds no tier
            // rows.
            foreach (string t in tiers.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                Site.Query("INSERT INTO ZL_GroupBuy (ProID, Num, Price) VALUES (" + id + ", " + t.Replace(":", ", ") + ")");
            return id;
        }

        /// <summary>The member's group-buy row on a product.</summary>
        static long SignUp(long proId, int num, double deposit, int user = 1)
        {
            // Deposit here is the row's total, not a per-unit amount. User 1 is the "member"
            // account that the tests log in with.
            return (long)Site.Scalar("INSERT INTO ZL_GroupBuyList (ProID, UserID, Snum, Deposit) VALUES (" + proId + ", " + user + ", " + num + ", " + deposit + "); SELECT last_insert_rowid()");
        }

        static Browser Member()
        {
            Browser b = new Browser();
            b.Login("member", "member123");
            return b;
        }

        static DataTable Carts(Browser b)
        {
            // The Shopby cookie value begins "OrderNo=<no>", possibly followed by "&..."; only the
            // cart number is kept.
            string no = b.Cookies.GetCookies(new Uri(Site.Url("/")))["Shopby"].Value.Split('&')[0].Replace("OrderNo=", "");
            return Site.Query("SELECT * FROM ZL_Cart WHERE Cartid='" + no + "'");
        }

        [Fact]
        public void JoiningInTheWindowCountsTheBuyersAndWritesTheDepositElseThePagesMessages()
        {
            Browser b = Member();
            long id = Product(Open, 5);
            // Signing up 3 on a product with 5 sold should raise Sold to 8 and write a 3 × 100 =
            // 300 deposit.
            string html = b.Get(Pay + "?tis=tis&Num=3&shopid=" + id);
            // Num=0 is refused. The final COUNT shows it writes no row and does not change Sold.
            Assert.Contains("<div id=\"DivHtml\">报名失败</div>", b.Get(Pay + "?tis=tis&Num=0&shopid=" + id));
            Assert.Equal(8L, Site.Scalar("SELECT Sold FROM ZL_Commodities WHERE ID=" + id));
            DataRow row = Site.Query("SELECT * FROM ZL_GroupBuyList WHERE ProID=" + id).Rows[0];
            Assert.Equal(new object[] { 1L, 3L, 300.0 }, new[] { row["UserID"], row["Snum"], row["Deposit"] });
            // The hidden hfGID field carries the new row's id, which the deposit postback later
            // sends back.
            Assert.Contains("id=\"hfGID\" name=\"hfGID\" value=\"" + row["id"] + "\"", html);
            Assert.Contains("value=\"300\" readonly=\"ReadOnly\" name=\"TxtvMoney\"", html);

            Assert.Contains("<div id=\"DivHtml\">不存在该商品</div>", b.Get(Pay + "?tis=tis&Num=1&shopid=0"));
            long none = Product(""), closed = Product(Closed, 5);
            Assert.Contains("<div id=\"DivHtml\">该商品没有设置团购时间</div>", b.Get(Pay + "?tis=tis&Num=1&shopid=" + none));
            Assert.Contains("<div id=\"DivHtml\">团购时间未开始或已结束</div>", b.Get(Pay + "?tis=tis&Num=1&shopid=" + closed));
            // A refused sign-up leaves Sold at 5.
            Assert.Equal(5L, Site.Scalar("SELECT Sold FROM ZL_Commodities WHERE ID=" + closed));
            // Exactly one row across the three products: the accepted sign-up.
            Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM ZL_GroupBuyList WHERE ProID IN (" + id + "," + none + "," + closed + ")"));
        }

        [Fact]
        public void SignUpsAtTheSameTimeAreAllCounted()
        {
            Browser[] bs = { Member(), Member(), Member(), Member(), Member(), Member() };
            long id = Product(Open, 5);
            // Raising the per-host connection limit to 6 lets all six requests be in flight at
            // once, so the sign-ups really overlap.
            System.Net.ServicePointManager.FindServicePoint(new Uri(Site.Url("/"))).ConnectionLimit = 6;
            System.Threading.Tasks.Parallel.ForEach(bs, b => b.Get(Pay + "?tis=tis&Num=1&shopid=" + id));
            // 5 already sold plus 6 × 1 = 11; a lost update would leave a smaller number.
            Assert.Equal(11L, Site.Scalar("SELECT Sold FROM ZL_Commodities WHERE ID=" + id));
        }

        [Fact]
        public void AGidLinkShowsTheSignUp()
        {
            // A sign-up of 4 units with a 400 deposit, owned by user 1.
            long gid = SignUp(Product(Open), 4, 400);
            string html = Member().Get(Pay + "?GID=" + gid);
            Assert.Contains("value=\"团购测试品\" readonly=\"ReadOnly\" name=\"txtShopname\"", html);
            Assert.Contains("value=\"4\" readonly=\"ReadOnly\" name=\"txtNum\"", html);
            Assert.Contains("id=\"hfMoney\" name=\"hfMoney\" value=\"400\"", html);

            Browser b = Member();
            long other = SignUp(Product(Open), 5, 500, 2);
            // A GID link to user 2's sign-up must not show that row's 500 deposit to the member.
            Assert.DoesNotContain("value=\"500\"", b.Get(Pay + "?GID=" + other));
            b.Get(Pay + "?GID=" + gid);
            // The page is loaded for the member's own gid, but the postback swaps in the other
            // user's hfGID. The page refuses with its minimum-amount message, and that row gets no
            // payment id.
            Assert.Contains("每次划款金额不能低于0.01元", b.Postback(new Dictionary<string, string> { { "hfGID", other.ToString() }, { "BtnSubmit", "支付订金" } }));
            Assert.Equal(0L, Site.Scalar("SELECT DepositPayID FROM ZL_GroupBuyList WHERE id=" + other));
        }

        [Fact]
        public void PayingTheDepositWritesAPaymentWithTheRateAndSendsToTheGateway()
        {
            Browser b = Member();
            long id = Product(Open);
            // Num=2 gives a 2 × 100 = 200 deposit.
            b.Get(Pay + "?tis=tis&Num=2&shopid=" + id);
            object plat = Site.Scalar("SELECT PayPlatID FROM ZL_PayPlat WHERE PayPlatName='网银在线'");
            // hfMoney is posted as "1", but the payment below is 200, so the amount comes from the
            // sign-up row, not this field.
            b.Postback(new Dictionary<string, string> { { "DDLPayPlat", plat.ToString() }, { "hfMoney", "1" }, { "BtnSubmit", "支付订金" } });

            DataRow row = Site.Query("SELECT * FROM ZL_GroupBuyList WHERE ProID=" + id).Rows[0];
            DataRow payment = Site.Query("SELECT * FROM ZL_Payment WHERE PaymentID=" + row["DepositPayID"]).Rows[0];
            // MoneyPay is the 200 deposit. MoneyTrue is 202: the 200 plus the 2 that the chosen
            // platform's rate adds.
            Assert.Equal(new object[] { 1L, plat, 200.0, 202.0, 1L, 200.0 }, new[] { payment["UserID"], payment["PayPlatID"], payment["MoneyPay"], payment["MoneyTrue"], payment["Status"], row["Deposit"] });
            Assert.StartsWith("ZF", (string)payment["PaymentNum"]);
            // After writing the payment, the page redirects to the online-pay page with its
            // PaymentID.
            Assert.Equal("/Payonline/PayOnline.aspx?PayID=" + row["DepositPayID"], b.Address.PathAndQuery);
        }

        [Fact]
        public void AfterTheWindowTheBalanceCartIsTheTierPriceLessTheDepositWithTheOrderForm()
        {
            Browser b = Member();
            // Sold 12 is at least 10 and below 20, so tier 10:329 applies, and 329 - 50 deposit =
            // 279 on the cart.
            string html = b.Get(Order + SignUp(Product(Closed, 12, "0:359,10:329,20:299"), 1, 50));
            DataRow r = (DataRow)Assert.Single(Carts(b).Rows);
            Assert.Equal(new object[] { 1L, 279.0 }, new[] { r["userid"], r["AllMoney"] });
            // The order form comes prefilled with the member's saved region, address, delivery and
            // payment choices, plus a linkman field.
            foreach (string part in new[] { "<option selected=\"selected\" value=\"广东\">广东</option>", ">天河路100号</option>", ">普通快递</option>", ">支付宝</option>", "name=\"txt_Linkman\"" })
                Assert.Contains(part, html);

            // With no tiers, the balance falls back to LinPrice: 500 - 100 = 400.
            b.Get(Order + SignUp(Product(Closed), 1, 100));
            Assert.Equal(400.0, Carts(b).Rows[0]["AllMoney"]);

            // A product whose window is still open cannot take a balance order yet; id 0 matches
            // no sign-up.
            Assert.Contains("<div id=\"DivTips\">团购时间未结束</div>", b.Get(Order + SignUp(Product(Open), 1, 100)));
            Assert.Contains("<div id=\"DivTips\">不存在本团订</div>", b.Get(Order + "0"));
        }

        [Fact]
        public void SubmittingTheBalanceOrderWritesItAndTiesTheGroupBuyToIt()
        {
            Browser b = Member();
            long id = Product(Closed, 0, "0:300"), gid = SignUp(id, 1, 100);
            // Stock 1 lets the test see the single unit taken by a placed order and left alone by
            // a refused one.
            Site.Query("UPDATE ZL_Commodities SET Stock=1 WHERE ID=" + id);
            Dictionary<string, string> form = new Dictionary<string, string> { { "Receiver", "李四" }, { "DropDownList1", "北京" }, { "Jiedao", "北京市长安街1号" },
                { "Mobile", "13900000000" }, { "Delivery", "1" }, { "Deliverytime", "1" }, { "txt_Linkman", "" }, { "projectjiage", "1" }, { "Button1", "提交订单" } };
            // jifen=999 is passed in the query, yet the order below records Integral 7, the
            // product's value.
            b.Get(Order + gid + "&jifen=999");
            // An empty linkman is refused before anything changes, so stock is still 1.
            Assert.Contains("联系人不能为空!", b.Postback(form));
            Assert.Equal(1L, Site.Scalar("SELECT Stock FROM ZL_Commodities WHERE ID=" + id));
            b.Get(Order + gid + "&jifen=999");
            form["txt_Linkman"] = "李四";
            string html = b.Postback(form);

            DataRow order = Site.Query("SELECT * FROM ZL_OrderInfo WHERE id=(SELECT OrderID FROM ZL_GroupBuyList WHERE id=" + gid + ")").Rows[0];
            // The balance line is 300 - 100 = 200, and the order total of 180 is that 200 less the
            // member's discount (200 × 0.9).
            Assert.Equal(new object[] { 1L, "李四", "北京", "北京市长安街1号", 180.0, 7L }, new[] { order["Userid"], order["Receiver"], order["city"], order["Jiedao"], order["Ordersamount"], order["Integral"] });
            // The linkman is stored as a custom order field, not as a column of the order.
            Assert.Equal("李四", Site.Scalar("SELECT FieldValue FROM ZL_OrderFieldValue WHERE FieldName='Linkman' AND OrderID=" + order["id"]));
            DataRow line = Site.Query("SELECT * FROM ZL_CartPro WHERE Orderlistid=" + order["id"] + " AND ProID=" + id).Rows[0];
            Assert.Equal(new object[] { 200.0, 200.0 }, new[] { line["Shijia"], line["AllMoney"] });
            // Placing the order takes the one unit of stock: 1 becomes 0.
            Assert.Equal(0L, Site.Scalar("SELECT Stock FROM ZL_Commodities WHERE ID=" + id));
            // On success, the page script redirects to the member's group-buy page for this
            // sign-up.
            Assert.Contains("location.href='UserGroupBuy.aspx?id=" + gid + "'", html);
        }
    }
}
