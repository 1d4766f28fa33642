/*
 * Runs both checkout pages through the same steps: adding products to the page's cart, reviewing
 * it, removing lines and submitting the order. It then reads ZL_Cart, ZL_CartPro, ZL_OrderInfo and
 * stock straight from the database. Theories take the page and a tag, and the tag makes product
 * and member names unique per data row, since every test shares one database. Product and Buyer
 * set up rows, Add posts to the page, CartNo finds the cart from the page's cookie, and Submit
 * posts the order form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>The two checkout pages: UserCartOne (cart cookie Shopby) and PointCartinfo (cart cookie PointShopby).</summary>
    [Collection("Site")]
    public class CheckoutTests
    {
        const string UC = "/FrontPage/UserCartOne.aspx", PC = "/AdminPoint/AdminPoint/PointCartinfo.aspx";

        /// <summary>A product on sale without quota, priced LinPrice (points: PointVal, for ProClass 3), stock dropped on ordering.</summary>
        static long Product(string name, int price, int points, int stock, int proClass = 1, string preset = "")
        {
            // The name is spliced into the SQL text, so names passed here must not contain a
            // quote.
            Site.Query("INSERT INTO ZL_Commodities (Proname, ProUnit, ProClass, Stock, Sales, JisuanFs, Wholesaleone, Quota, Rateset, ShiPrice, LinPrice, PointVal, Preset) VALUES ('"
                + name + "', '件', " + proClass + ", " + stock + ", 1, 1, 1, -1, 2, " + (price + 10) + ", " + price + ", " + points + ", '" + preset + "')");
            // MAX(ID) is the row just inserted, because tests in the Site collection run one at a
            // time.
            return (long)Site.Scalar("SELECT MAX(ID) FROM ZL_Commodities");
        }

        static object Stock(long id) { return Site.Scalar("SELECT Stock FROM ZL_Commodities WHERE ID=" + id); }

        /// <summary>Logs in a new member (password member123) with the given points.</summary>
        static Browser Buyer(string name, int points = 0)
        {
            // The new member copies the seeded member's stored password hash, so the same password
            // logs both in.
            Site.Query("INSERT INTO ZL_User (UserName, UserPwd, UserPoint) SELECT '" + name + "', UserPwd, " + points + " FROM ZL_User WHERE UserName='member'");
            Browser b = new Browser();
            b.Login(name, "member123");
            return b;
        }

        static string Add(Browser b, string page, long id, int num)
        {
            // prolist is sent empty, and every line gets the attribute 红色, which the first line
            // later shows.
            return b.Post(page, new Dictionary<string, string> { { "id", id.ToString() }, { "Pronum", num.ToString() }, { "prolist", "" }, { "Attribute", "红色" } });
        }

        static string CartNo(Browser b, string page)
        {
            // The cookie's value holds a name=value pair; the part after '=' is the cart number
            // matched against ZL_Cart.Cartid.
            return b.Cookies.GetCookies(new Uri(Site.Url("/")))[page == UC ? "Shopby" : "PointShopby"].Value.Split('=')[1];
        }

        static DataTable Lines(Browser b, string page)
        {
            // Lines come back in insertion order by ID, so Rows[0] is the first product added.
            return Site.Query("SELECT p.* FROM ZL_CartPro p JOIN ZL_Cart c ON p.CartID=c.ID WHERE c.Cartid='" + CartNo(b, page) + "' ORDER BY p.ID");
        }

        static DataRow Cart(Browser b, string page)
        {
            // Rows[0] assumes the cart row exists; once an order is written that row is deleted,
            // as the submitting test checks.
            return Site.Query("SELECT * FROM ZL_Cart WHERE Cartid='" + CartNo(b, page) + "'").Rows[0];
        }

        /// <summary>Clicks Button1 with the fields a browser posts (the pager, the required extra field) and the given ones.</summary>
        static string Submit(Browser b, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { { "Button1", "提交订单" }, { "DropDownList1", "1" }, { "txt_Linkman", "李四" } };
            // fields come as name, value pairs; a name given here replaces its default, as
            // txt_Linkman does in several tests.
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            return b.Postback(form);
        }

        [Fact]
        public void UserCartOneAnswersADeliveryMethodsFee()
        {
            Site.Query("INSERT INTO ZL_Delivier (deliname, delitype) VALUES ('同城快递', 12.5)");
            // A fee of 12.5 comes back as "12.50", with two decimals.
            Assert.Equal("12.50", new Browser().Get(UC + "?status=1&DeliverID=" + Site.Scalar("SELECT MAX(id) FROM ZL_Delivier")));
        }

        [Theory]
        [InlineData(UC, "甲")]
        [InlineData(PC, "乙")]
        public void AddingPutsProductsInThePagesOwnCartAtTheirPrices(string page, string tag)
        {
            // The bag is ProClass 3, so it is priced by its 30 points, not by the 999 LinPrice.
            long cup = Product("加购杯" + tag, 45, 0, 10), bag = Product("加购袋" + tag, 999, 30, 10, 3);
            Browser b = new Browser();
            Add(b, page, cup, 3);
            Add(b, page, bag, 2);

            DataTable lines = Lines(b, page);
            // 3 cups at 45 make 135 and 2 bags at 30 make 60, so the cart totals 5 items and 195;
            // a guest's cart carries 游客 as its user name.
            Assert.Equal(new object[] { 3L, 45.0, 135.0, "红色" }, new[] { lines.Rows[0]["Pronum"], lines.Rows[0]["Shijia"], lines.Rows[0]["AllMoney"], lines.Rows[0]["Attribute"] });
            Assert.Equal(new object[] { 2L, 30.0, 60.0 }, new[] { lines.Rows[1]["Pronum"], lines.Rows[1]["Shijia"], lines.Rows[1]["AllMoney"] });
            Assert.Equal(new object[] { 5L, 195.0, "游客" }, new[] { Cart(b, page)["Pronum"], Cart(b, page)["AllMoney"], Cart(b, page)["Username"] });
            // Only the page's own cookie is set; the other checkout page's cart stays empty.
            Assert.Null(b.Cookies.GetCookies(new Uri(Site.Url("/")))[page == UC ? "PointShopby" : "Shopby"]);
        }

        [Theory]
        [InlineData(UC, "甲")]
        [InlineData(PC, "乙")]
        public void TheReviewShowsTheCartItsOffersTheChoicesAndTheMembersFirstAddress(string page, string tag)
        {
            long gift = Product("礼品" + tag, 50, 0, 10);
            // The offer gives the gift for 2 and adds 7 points; the page shows a single 60 line as
            // qualifying for it.
            Site.Query("INSERT INTO ZL_Promotions (Promoname, Pricetop, Priceend, GetPresent, Presentmoney, IntegralTure, Integral, PromoProlist, Promostart, Promoend) VALUES ('满五十" + tag + "', 50, 100000, 1, 2, 1, 7, '" + gift + "', '2020-01-01', '2099-01-01')");
            long pro = Product("评审品" + tag, 60, 0, 10, 1, Site.Scalar("SELECT MAX(ID) FROM ZL_Promotions").ToString());
            Browser b = Buyer("评审" + tag);
            foreach (string street in new[] { "天河路1号", "中山路2号" })
                Site.Query("INSERT INTO ZL_UserRecei (UserID, ReceivName, Provinces, Street, MobileNum) SELECT UserID, '赵六', '广东 广州', '" + street + "', '13900000000' FROM ZL_User WHERE UserName='评审" + tag + "'");
            string html = Add(b, page, pro, 1);

            Assert.Contains("评审品" + tag, html);
            Assert.Contains("<span id=\"alljiage\">60.00</span>", html);
            // The offer is shown by name as available, with its 7 points in the jifen field.
            Assert.Contains("[满五十" + tag + "]: 可以", html);
            Assert.Contains("id=\"jifen\" name=\"jifen\" value=\"7\"", html);
            Assert.Contains("<input type=\"radio\" name=\"prodectid\" value=\"" + gift + "\" />礼品" + tag + "</label> <select name=\"projiectjiage" + gift + "\"><option value=2>", html);
            foreach (string choice in new[] { "普通快递", "EMS", "支付宝", "网银在线", "<option value=\"1\">普通发票</option>", "<b>联系人：</b></li><li style='width:75%'><input type=\"text\" name=\"txt_Linkman\" />" })
                Assert.Contains(choice, html);
            Assert.Contains("id=\"Jiedao\" name=\"Jiedao\" value=\"广东省广州市天河路1号\"", html);
            Assert.Contains("id=\"Mobile\" name=\"Mobile\" value=\"13900000000\"", html);

            // Ten filler lines make eleven: page 1 shows ten delete links and page 2 shows the one
            // left.
            for (int i = 0; i < 10; i++)
                Site.Query("INSERT INTO ZL_CartPro (CartID, ProID, Pronum, Shijia, AllMoney, Proname) SELECT CartID, ProID, 1, 1, 1, '凑数' FROM ZL_CartPro WHERE ProID=" + pro + " LIMIT 1");
            Assert.Equal(10, Regex.Matches(b.Get(page), "menu=del").Count);
            html = b.Get(page + "?CurrentPage=2");
            Assert.Single(Regex.Matches(html, "menu=del"));
            Assert.Contains("<span id=\"Allnum\">11</span>", html);
            Assert.Contains("<span id=\"Nowpage\">2</span>", html);
        }

        [Fact]
        public void UserCartOneFillsInTheProfileOfAMemberWithoutASavedAddress()
        {
            Browser b = Buyer("无地址");
            // With no ZL_UserRecei row, the page falls back to ZL_UserBase and joins province,
            // city and address with spaces.
            Site.Query("INSERT INTO ZL_UserBase (UserID, TrueName, Province, City, Address, Mobile) SELECT UserID, '王五', '上海', '上海', '南京路2号', '13700000000' FROM ZL_User WHERE UserName='无地址'");
            string html = b.Get(UC);
            Assert.Contains("id=\"Receiver\" name=\"Receiver\" value=\"王五\"", html);
            Assert.Contains("id=\"Jiedao\" name=\"Jiedao\" value=\"上海 上海 南京路2号\"", html);
            Assert.Contains("id=\"Mobile\" name=\"Mobile\" value=\"13700000000\"", html);
        }

        [Theory]
        [InlineData(UC, "甲")]
        [InlineData(PC, "乙")]
        public void RemovingALineTakesItOutOfTheCartAndItsTotals(string page, string tag)
        {
            long keep = Product("留下" + tag, 30, 0, 10), drop = Product("删掉" + tag, 15, 0, 10);
            Browser b = new Browser();
            Add(b, page, keep, 2);
            Add(b, page, drop, 1);
            long cid = (long)Lines(b, page).Rows[1]["ID"];
            new Browser().Get(page + "?menu=del&cid=" + cid); // another visitor's request removes nothing
            Assert.Equal(2, Lines(b, page).Rows.Count);

            string html = b.Get(page + "?menu=del&cid=" + cid);
            Assert.Equal(1, Lines(b, page).Rows.Count);
            // Removing the 15 line leaves 2 items at 2 × 30 = 60.
            Assert.Equal(new object[] { 2L, 60.0 }, new[] { Cart(b, page)["Pronum"], Cart(b, page)["AllMoney"] });
            Assert.Contains("留下" + tag, html);
            Assert.DoesNotContain("删掉" + tag, html);
        }

        [Theory]
        [InlineData(UC, "甲", 0L)]
        [InlineData(PC, "乙", 4L)]
        public void SubmittingWritesTheOrderDropsTheStockAndTiesTheCartToIt(string page, string tag, long orderType)
        {
            long gift = Product("赠品" + tag, 50, 0, 10);
            // This offer row has no dates or thresholds; it supplies only the gift's listed price
            // of 1.
            Site.Query("INSERT INTO ZL_Promotions (Presentmoney, PromoProlist) VALUES (1, '" + gift + "')");
            long cup = Product("下单杯" + tag, 100, 0, 10, 1, Site.Scalar("SELECT MAX(ID) FROM ZL_Promotions").ToString());
            Site.Query("INSERT INTO ZL_InvtoType (InvtoType, Invto) VALUES ('专用发票" + tag + "', 10)");
            object inv = Site.Scalar("SELECT MAX(ID) FROM ZL_InvtoType");
            object ems = Site.Scalar("SELECT id FROM ZL_Delivier WHERE deliname='EMS'"), bank = Site.Scalar("SELECT PayPlatID FROM ZL_PayPlat WHERE PayPlatName='网银在线'");
            Browser b = Buyer("下单" + tag, 1000);
            Add(b, page, cup, 2);
            string cartNo = CartNo(b, page);
            string html = Submit(b, "DeliverID", ems.ToString(), "PayPlatID", bank.ToString(), "qh", "1", "cbInv", "on", "InvType", inv.ToString(), "txtInvinfo", "某公司",
                "prodectid", gift.ToString(), "projectjiage", "1", "txt_Linkman", "骗子王", "txt_Remark", "周末送");

            DataRow order = Site.Query("SELECT * FROM ZL_OrderInfo WHERE id=(SELECT Orderlistid FROM ZL_CartPro WHERE ProID=" + cup + ")").Rows[0];
            Assert.Contains("location.href='OrderOver.aspx?OrderCode=" + order["OrderNo"] + "&", html);
            // Ordertype is 0 from UserCartOne and 4 from PointCartinfo; delivery, payment, invoice
            // type and invoice text are the posted choices.
            Assert.Equal(new[] { orderType, ems, bank, 1L, inv, 1L, "某公司", "下单" + tag }, new[] { order["Ordertype"], order["Delivery"], order["Payment"], order["Invoiceneeds"], order["InvoType"], order["Outstock"], order["Invoice"], order["AddUser"] });
            // The test pins the order amount at 220.
            Assert.Equal(220.0, (double)order["Ordersamount"], 4);
            // Ordering 2 takes the cup from 10 to 8, and the chosen gift takes one more, from 10
            // to 9.
            Assert.Equal(new object[] { 8L, 9L }, new[] { Stock(cup), Stock(gift) });
            DataRow giftLine = Site.Query("SELECT * FROM ZL_CartPro WHERE ProID=" + gift).Rows[0];
            Assert.Equal(new object[] { order["id"], 1.0 }, new[] { giftLine["Orderlistid"], giftLine["Shijia"] });
            // The cart row itself is gone once the order is written.
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM ZL_Cart WHERE Cartid='" + cartNo + "'"));
            DataTable fields = Site.Query("SELECT FieldName, FieldValue FROM ZL_OrderFieldValue WHERE OrderID=" + order["id"] + " ORDER BY FieldName");
            // The stored Linkman has its first two characters replaced by asterisks; Remark is
            // kept as posted.
            Assert.Equal(new object[] { "Linkman", "**王", "Remark", "周末送" }, new[] { fields.Rows[0][0], fields.Rows[0][1], fields.Rows[1][0], fields.Rows[1][1] });
        }

        [Theory]
        [InlineData(UC, "甲")]
        [InlineData(PC, "乙")]
        public void SubmittingRefusesALineShortOfStock(string page, string tag)
        {
            long pro = Product("紧俏品" + tag, 20, 20, 2);
            Browser b = Buyer("缺货" + tag, 1000);
            Add(b, page, pro, 3);
            string html = Submit(b);
            // 3 are ordered against a stock of 2: the message names the product, the button is
            // disabled and nothing is written.
            Assert.Contains("对不起，以下商品库存不足：紧俏品" + tag + "、请修改购买数量后再提交！", html);
            Assert.Matches("name=\"Button1\"[^>]* disabled=\"disabled\"", html);
            // Orderlistid 0 marks a line not yet in an order, and the stock stays at 2.
            Assert.Equal(new object[] { 0L, 2L }, new[] { Lines(b, page).Rows[0]["Orderlistid"], Stock(pro) });
        }

        [Theory]
        [InlineData(UC, "甲")]
        [InlineData(PC, "乙")]
        public void APointsPurchaseBeyondTheMembersPointsIsRefused(string page, string tag)
        {
            long bag = Product("积分袋" + tag, 0, 30, 10, 3);
            Browser b = Buyer("少积分" + tag, 59);
            // 2 bags at 30 points need 60, one more than the member's 59.
            Add(b, page, bag, 2);
            Assert.Contains("alert('对不起,您积分不够,赶快去充值吧！')", Submit(b));
            Assert.Equal(0L, Lines(b, page).Rows[0]["Orderlistid"]);
        }

        [Fact]
        public void PointCartinfoRefusesAGuestsOrder()
        {
            Browser guest = new Browser();
            Add(guest, PC, Product("游客积分袋", 0, 30, 10, 3), 1);
            // A guest's points order is refused with the same alert as a member short of points.
            Assert.Contains("alert('对不起,您积分不够,赶快去充值吧！')", Submit(guest));
            Assert.Equal(0L, Lines(guest, PC).Rows[0]["Orderlistid"]);
        }

        /// <summary>A line priced by the second of two wholesale tiers; the payable column takes a rate off as the line did, and a scheme of 85 as 85%.</summary>
        [Fact]
        public void PointCartinfoShowsWholesaleRateAndSchemePrices()
        {
            long tiers = Product("批发杯", 100, 0, 10), taxed = Product("减税杯", 100, 0, 10), agio = Product("八五折杯", 100, 0, 10);
            // With tiers 2|80,5|70, 3 units reach the 2 tier but not the 5 tier, so 3 × 80 = 240;
            // Rateset 1 with Rate 10 turns 100 into 90.
            Site.Query("UPDATE ZL_Commodities SET Wholesales=1, Wholesalesinfo='2|80,5|70' WHERE ID=" + tiers + "; UPDATE ZL_Commodities SET Rateset=1, Rate=10 WHERE ID=" + taxed);
            // An 85 scheme on the third cup keeps the line at 100.00 and shows 85.00 payable.
            Site.Query("INSERT INTO ZL_Scheme (ObjectID) VALUES (" + agio + "); INSERT INTO ZL_SchemeInfo (SchemeID, SINum, SIAgio) SELECT MAX(ID), 1, 85 FROM ZL_Scheme");
            Browser b = new Browser();
            Add(b, PC, tiers, 3);
            Add(b, PC, taxed, 1);
            // Only the last Add's reply is checked, and it lists all three lines.
            string html = Add(b, PC, agio, 1);
            foreach (string payable in new[] { "<td>3</td><td>240.00</td><td>240.00</td>", "<td>90.00</td><td>90.00</td>", "<td>100.00</td><td>85.00</td>" })
                Assert.Contains(payable, html);
        }

        /// <summary>An empty required field writes nothing; then the order takes the whole stock, the gift at its offer's price and the points the page computed.</summary>
        [Fact]
        public void PointCartinfoChecksTheRequiredFieldFirstLeavesOutAGiftAtAnUnlistedPriceAndTakesTheServersPoints()
        {
            long gift = Product("换购礼", 50, 0, 10);
            Site.Query("INSERT INTO ZL_Promotions (Pricetop, Priceend, Presentmoney, IntegralTure, Integral, PromoProlist, Promostart, Promoend) VALUES (50, 1000, 2, 1, 7, '" + gift + "', '2020-01-01', '2099-01-01')");
            long cup = Product("换购杯", 60, 0, 1, 1, Site.Scalar("SELECT MAX(ID) FROM ZL_Promotions").ToString());
            Browser b = Buyer("换购", 1000);
            Add(b, PC, cup, 1);
            // An empty linkman is refused before anything is written: there is one line, not tied
            // to an order, and the stock of 1 is untouched.
            Assert.Contains("联系人不能为空!", Submit(b, "txt_Linkman", "", "prodectid", gift.ToString()));
            Assert.Equal(new object[] { 1, 0L, 1L }, new[] { Lines(b, PC).Rows.Count, Lines(b, PC).Rows[0]["Orderlistid"], Stock(cup) });
            // The page is reloaded before the next postback.
            b.Get(PC);
            Submit(b, "prodectid", gift.ToString(), "projectjiage", "0.01");
            // 0.01 is not the offer's price of 2, so no gift line is written and Scalar returns
            // null; the order's Integral is the offer's 7, and the single cup takes the stock to
            // 0.
            Assert.Equal(new object[] { 7L, 0L, null }, new[] { Site.Scalar("SELECT Integral FROM ZL_OrderInfo WHERE AddUser='换购'"), Stock(cup), Site.Scalar("SELECT Shijia FROM ZL_CartPro WHERE ProID=" + gift) });
        }

        [Fact]
        public void UserCartOnesPointsPurchaseUsesTheCouponAndIsOrderedOnTheOrderForm()
        {
            long bag = Product("兑换袋", 0, 30, 10, 3);
            Browser b = Buyer("够积分", 60);
            // A coupon with amount 20 and state 0; using it sets the state to 1.
            Site.Query("INSERT INTO ZL_Arrive (UserID, ArriveNO, ArrivePwd, Amount, State) SELECT UserID, 'T-CHECKOUT', 'pw', 20, 0 FROM ZL_User WHERE UserName='够积分'");
            Add(b, UC, bag, 2);
            Submit(b, "yhqtext", "T-CHECKOUT", "yhqpwd", "pw");
            // The points purchase goes on to the order list with Proclass=3, where the order form
            // is filled in and posted.
            Assert.Equal("/FrontPage/UserOrderlist.aspx?Proclass=3", b.Address.PathAndQuery);
            Assert.Equal(1L, Site.Scalar("SELECT State FROM ZL_Arrive WHERE ArriveNO='T-CHECKOUT'"));
            Assert.Contains("填写订单信息", b.Html);
            b.Postback(new Dictionary<string, string> { { "Button1", "提交订单" }, { "DropDownList1", "110000" }, { "DropDownList2", "110000:110100" }, { "Receiver", "李四" }, { "txt_Linkman", "李四" } });
            Assert.Equal("/Shop/OrderOver.aspx", b.Address.AbsolutePath);
            // The order is written as type 4 with amount 40.
            Assert.Equal(new object[] { 4L, 40.0 }, Site.Query("SELECT Ordertype, Ordersamount FROM ZL_OrderInfo WHERE AddUser='够积分'").Rows[0].ItemArray);
            // No bag line is left with Orderlistid 0, so every line went into the order.
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM ZL_CartPro WHERE Orderlistid=0 AND Proname='兑换袋'"));
        }

        [Fact]
        public void UserCartOneShowsARefusedCouponsAlert()
        {
            Browser b = Buyer("错券", 60);
            Add(b, UC, Product("兑换袋二", 0, 30, 10, 3), 2);
            // A coupon number with no matching ZL_Arrive row is answered with this alert.
            Assert.Contains("alert('优惠券编号或密码错误！')", Submit(b, "yhqtext", "T-NONE", "yhqpwd", "pw"));
        }

        [Theory]
        [InlineData(UC, "甲")]
        [InlineData(PC, "乙")]
        public void TheMessageAndProductClassOfTheQueryAreShownAsText(string page, string tag)
        {
            Browser b = new Browser();
            Add(b, page, Product("提示杯" + tag, 10, 0, 10), 1);
            // message "1<2" and Proclass a"b are sent encoded; the page shows the first
            // HTML-encoded and keeps the second URL-encoded in its link.
            string html = b.Get(page + "?message=1%3C2&Proclass=a%22b");
            Assert.Contains(">1&lt;2</span>", html);
            Assert.Contains("&amp;Proclass=a%22b\">", html);
        }

        [Fact]
        public void UserCartOnesLineToPayTakesTheRateAsSetTheFullPackageDiscountAndTwoWholesaleTiers()
        {
            long pro = Product("八五折杯", 20, 0, 10);
            Site.Query("UPDATE ZL_Commodities SET Rateset=1, Rate=10 WHERE ID=" + pro);
            Site.Query("INSERT INTO ZL_Scheme (SName, ObjectID) VALUES ('八五折', " + pro + ")");
            Site.Query("INSERT INTO ZL_SchemeInfo (SchemeID, SINum, SIAgio) SELECT MAX(ID), 1, 85 FROM ZL_Scheme");
            // Rate 10 turns 20 into 18, so 2 cost 36.00; the 85 scheme then gives 36 × 0.85 = 30.6
            // to pay.
            Assert.Contains("<td>2</td><td>36.00</td><td>30.6</td>", Add(new Browser(), UC, pro, 2));
            long tiers = Product("批发杯甲", 100, 0, 10);
            Site.Query("UPDATE ZL_Commodities SET Wholesales=1, Wholesalesinfo='2|80,5|70' WHERE ID=" + tiers);
            Assert.Contains("<td>3</td><td>240.00</td><td>240.00</td>", Add(new Browser(), UC, tiers, 3)); // the second of two wholesale tiers
        }

        [Fact]
        public void UserCartOnesOrderLeavesOutAGiftAtAnUnlistedPriceTakesTheServersPointsAndTheWholeStock()
        {
            long gift = Product("换购品", 50, 0, 10);
            // With a threshold of 10, a line of 2 × 30 = 60 qualifies for the gift at 2 and for 7
            // points.
            Site.Query("INSERT INTO ZL_Promotions (Promoname, Pricetop, Priceend, GetPresent, Presentmoney, IntegralTure, Integral, PromoProlist, Promostart, Promoend) VALUES ('满十换购', 10, 100000, 1, 2, 1, 7, '" + gift + "', '2020-01-01', '2099-01-01')");
            long pro = Product("末批杯", 30, 0, 2, 1, Site.Scalar("SELECT MAX(ID) FROM ZL_Promotions").ToString());
            Browser b = Buyer("换购客");
            Add(b, UC, pro, 2);
            // Posting 0.01 instead of 2 leaves the gift out; both units take the stock of 2 to 0,
            // and Integral is 7.
            Submit(b, "prodectid", gift.ToString(), "projectjiage", "0.01");
            Assert.Equal(new object[] { 7L, 0L, null }, new[] { Site.Scalar("SELECT Integral FROM ZL_OrderInfo WHERE AddUser='换购客'"), Stock(pro), Site.Scalar("SELECT Shijia FROM ZL_CartPro WHERE ProID=" + gift) });
        }

        [Fact]
        public void UserCartOneChecksTheRequiredFieldBeforeWritingTheOrder()
        {
            long pro = Product("缺项杯", 30, 0, 10);
            Browser b = Buyer("缺项客");
            Add(b, UC, pro, 1);
            // An empty linkman leaves no order row, the stock at 10 and the line untied
            // (Orderlistid 0).
            Assert.Contains("联系人不能为空!", Submit(b, "txt_Linkman", ""));
            Assert.Equal(new object[] { 0L, 10L, 0L }, new[] { Site.Scalar("SELECT COUNT(*) FROM ZL_OrderInfo WHERE AddUser='缺项客'"), Stock(pro), Lines(b, UC).Rows[0]["Orderlistid"] });
        }
    }
}
