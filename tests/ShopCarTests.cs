/*
 * Tests the cart page by posting outside products to it the way another site would. CartNo reads
 * the cart number from the Shopby cookie, and Cart and Lines look up the cart row and its lines by
 * that number. The tests check stored lines and totals, the page's three lists and paging,
 * promotion points and gifts, line removal, and the refusals and coupon handling of the pay
 * buttons. Member deletes user 1's carts before logging in, so each member test starts with an
 * empty cart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace EvreTix.Tests
{
    [Collection("Site")]
    public class ShopCarTests
    {
        const string Page = "/views/shopshow/User/Shop/ShopCar.aspx";

        /// <summary>Posts an outside product to the cart as another site would.</summary>
        static string Add(Browser b, string name, int stock, string price, string proClass = "", string query = "", string picture = "")
        {
            // The posted Stock becomes the line quantity, as shown by stock 2 at price 30 giving
            // Pronum 2 and AllMoney 60. The price is sent as text, so decimals like "15.5" pass as
            // written.
            return b.Post(Page + query, new Dictionary<string, string> {
                { "Stock", stock.ToString() }, { "Proname", name }, { "Proinfo", name + "说明" }, { "Wholesaleone", price },
                { "ProUrl", "http://example.com/" + name }, { "ProSeller", "外站" }, { "ProClass", proClass }, { "Thumbnails", picture } });
        }

        static string CartNo(Browser b)
        {
            return b.Cookies.GetCookies(new Uri(Site.Url("/")))["Shopby"].Value.Replace("OrderNo=", "");
        }

        static DataRow Cart(Browser b)
        {
            return Site.Query("SELECT * FROM ZL_Cart WHERE Cartid='" + CartNo(b) + "'").Rows[0];
        }

        static DataTable Lines(Browser b)
        {
            // Ordered by line ID, so rows come back in the order they were added.
            return Site.Query("SELECT p.* FROM ZL_CartPro p JOIN ZL_Cart c ON p.CartID=c.ID WHERE c.Cartid='" + CartNo(b) + "' ORDER BY p.ID");
        }

        static Browser Member()
        {
            Site.Query("DELETE FROM ZL_Cart WHERE userid=1");
            Browser b = new Browser();
            b.Login("member", "member123");
            return b;
        }

        static string Pay(Browser b, string button, string couponNo = "", string couponPwd = "")
        {
            // Clicks the named button. The coupon number and password are always posted, and are
            // empty unless given.
            return b.Postback(new Dictionary<string, string> { { button, "支付" }, { "yhqtext", couponNo }, { "yhqpwd", couponPwd } });
        }

        [Fact]
        public void AGuestsFirstAddsMakeTheProductsTheCartAndItsTotals()
        {
            Browser b = new Browser();
            Add(b, "蓝牙耳机", 2, "30");
            // The message contains a "<" so the test can check it is HTML-encoded on the page. The
            // picture path has a space so the test can check the path is kept as given.
            string html = Add(b, "充电器", 1, "15.5", "", "?message=" + HttpUtility.UrlEncode("满100<减10"), "up/my pic.jpg");

            DataRow cart = Cart(b);
            Assert.Equal(0L, cart["userid"]);
            Assert.Equal("游客", cart["Username"]);
            // 2 + 1 units and 60 + 15.5 = 75.5; a guest's cart has userid 0 and the name 游客.
            Assert.Equal(3L, cart["Pronum"]);
            Assert.Equal(75.5, cart["AllMoney"]);
            DataTable lines = Lines(b);
            Assert.Equal(2, lines.Rows.Count);
            Assert.Equal(new object[] { "蓝牙耳机", 2L, 30.0, 60.0, "外站" }, new[] { lines.Rows[0]["Proname"], lines.Rows[0]["Pronum"], lines.Rows[0]["Shijia"], lines.Rows[0]["AllMoney"], lines.Rows[0]["ProSeller"] });
            Assert.Equal(15.5, lines.Rows[1]["AllMoney"]);
            DataRow pro = Site.Query("SELECT * FROM ZL_Commodities WHERE ID=" + lines.Rows[0]["ProID"]).Rows[0];
            Assert.Equal("http://example.com/蓝牙耳机", pro["Procontent"]);
            // The outside URL is kept as the product content, and an empty ProClass is stored as
            // class 1.
            Assert.Equal(1L, pro["ProClass"]);
            Assert.Contains("<span id=\"alljiage\">75.5</span>", html);
            Assert.Contains("满100&lt;减10", html);
            Assert.Contains("<img src=\"../../up/my pic.jpg\"", html);

            // 95折的方案价,小计带角分
            Site.Query("INSERT INTO ZL_Scheme (SName, ObjectID) VALUES ('九五折', " + lines.Rows[0]["ProID"] + ")");
            // One scheme row, for 1 unit at 95, prices the first line at 60 × 0.95 = 57.00, while
            // the second stays 15.50.
            Site.Query("INSERT INTO ZL_SchemeInfo (SchemeID, SINum, SIAgio) SELECT MAX(ID), 1, 95 FROM ZL_Scheme");
            html = b.Get(Page);
            Assert.Contains("<td>57.00</td>", html);
            Assert.Contains("<td>15.50</td>", html);
        }

        [Fact]
        public void AMembersCartIsHisAndFollowsHimToAnotherBrowser()
        {
            Browser b = Member();
            Add(b, "会员的书", 1, "42");
            Assert.Equal(1L, Cart(b)["userid"]);
            Assert.Equal("member", Cart(b)["Username"]);

            Browser other = new Browser();
            other.Login("member", "member123");
            string html = other.Get(Page);
            Assert.Contains("会员的书", html);
            Assert.Equal(CartNo(b), CartNo(other));
        }

        [Fact]
        public void TheCartShowsItsThreeListsPagedByTen()
        {
            Browser b = new Browser();
            // Eleven ordinary items make a second page, since a page lists ten.
            for (int i = 1; i <= 11; i++)
                Add(b, "普通" + i, 1, "1");
            Add(b, "特价品", 2, "8", "2");
            string html = Add(b, "积分品", 3, "12.7", "3");

            // Cuts the page at the special-price, points and following divs, so each part holds
            // one list.
            string[] parts = Regex.Split(html, "<div id=\"tejia\"|<div id=\"jifensp\"|<div id=\"Div4\"");
            Assert.Equal(10, Regex.Matches(parts[0], "普通\\d+").Count);
            Assert.Contains("特价品", parts[1]);
            Assert.Contains("积分品", parts[2]);
            // The 12.7 points price is shown as 12.00 in the points list.
            Assert.Contains("<td>12.00</td>", parts[2]);
            // Count 11 + 2 = 13 and money 11 × 1 + 2 × 8 = 27 leave out the points item, whose 3 ×
            // 12 = 36 is shown as points.
            Assert.Contains("<span id=\"Allnum\">13</span>", html);
            Assert.Contains("<span id=\"alljiage\">27.00</span>", html);
            Assert.Contains("<span id=\"alljifen\">36.00</span>", html);

            html = b.Get(Page + "?CurrentPage=2");
            Assert.Equal(1, Regex.Matches(html.Split(new[] { "<div id=\"tejia\"" }, StringSplitOptions.None)[0], "普通\\d+").Count);
            Assert.Contains("<span id=\"Nowpage\">2</span>", html);
        }

        [Fact]
        public void APromotionGivesItsPointsAndGiftsOnlyInItsWindowAndPriceRange()
        {
            // The live promotion covers 50 to 1000 and gives 77 points and products 901 and 902.
            // The second one's window ended in 2001.
            Site.Query("INSERT INTO ZL_Promotions (Promoname, Pricetop, Priceend, GetPresent, Presentmoney, IntegralTure, Integral, PromoProlist, Promostart, Promoend) VALUES ('测试促销', 50, 1000, 0, 0, 1, 77, '901,902', '2020-01-01', '2099-01-01')");
            long live = (long)Site.Scalar("SELECT MAX(ID) FROM ZL_Promotions");
            Site.Query("INSERT INTO ZL_Promotions (Promoname, Pricetop, Priceend, GetPresent, Presentmoney, IntegralTure, Integral, PromoProlist, Promostart, Promoend) VALUES ('过期促销', 0, 1000, 0, 0, 1, 5, '903', '2000-01-01', '2001-01-01')");
            string preset = live + "," + (live + 1);

            Browser b = new Browser();
            Add(b, "促销品", 1, "100");
            Site.Query("UPDATE ZL_Commodities SET Preset='" + preset + "' WHERE ID=" + Lines(b).Rows[0]["ProID"]);
            string html = b.Get(Page);
            // The 100 line is within range, so it gets the live promotion's points and gift list;
            // the expired one adds nothing.
            Assert.Contains("id=\"jifen\" name=\"jifen\" value=\"77\"", html);
            Assert.Contains("id=\"project\" name=\"project\" value=\"901,902,\"", html);

            Browser small = new Browser();
            Add(small, "小额品", 1, "20");
            Site.Query("UPDATE ZL_Commodities SET Preset='" + preset + "' WHERE ID=" + Lines(small).Rows[0]["ProID"]);
            html = small.Get(Page);
            // A 20 line is below Pricetop 50, so it gets no points.
            Assert.Contains("id=\"jifen\" name=\"jifen\" value=\"0\"", html);
        }

        [Fact]
        public void RemovingALineDropsItAndTheCartTotals()
        {
            Browser b = new Browser();
            Add(b, "留下的", 2, "30");
            Add(b, "删掉的", 1, "15.5");
            long cid = (long)Lines(b).Rows[1]["ID"];
            Browser other = new Browser();
            Add(other, "别人的", 1, "9");
            // Another browser asking to delete that line id must leave this cart's lines and total
            // unchanged.
            other.Get(Page + "?menu=del&cid=" + cid);
            Assert.Equal(2, Lines(b).Rows.Count);
            Assert.Equal(75.5, Cart(b)["AllMoney"]);

            string html = b.Get(Page + "?menu=del&cid=" + cid);
            Assert.Equal(1, Lines(b).Rows.Count);
            Assert.Equal(2L, Cart(b)["Pronum"]);
            // One line of 2 × 30 remains, so the total drops from 75.5 to 60.
            Assert.Equal(60.0, Cart(b)["AllMoney"]);
            // Mono sends the Location's UTF-8 bytes unencoded and the test client reads them as Latin-1: undo that to read the message
            string query = Encoding.UTF8.GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(HttpUtility.UrlDecode(b.Address.Query, Encoding.UTF8)));
            // After deleting, the page redirects with a message naming the removed line id.
            Assert.Contains("message=已从购物车删除编号为" + cid + "的商品！", query);
            Assert.DoesNotContain("删掉的", html);
        }

        [Fact]
        public void PayingRefusesWithThePagesMessages()
        {
            Browser guest = new Browser();
            guest.Get(Page);
            // With no items, paying is refused before any other check.
            Assert.Contains("购物车没有需要支付的商品！", Pay(guest, "Button1"));

            Add(guest, "便宜货", 1, "5");
            // 5 is below the minimum order of 10; adding 45 brings the cart to 50.
            Assert.Contains("没有达到系统最小订单金额[10]元", Pay(guest, "Button1"));
            Add(guest, "补足", 1, "45");
            // A coupon number without its password is refused as incomplete.
            Assert.Contains("请输入完整的优惠券信息！", Pay(guest, "Button1", "YHQ0001"));
            Assert.Contains("优惠券编号或密码错误！", Pay(guest, "Button2", "YHQ0001", "wrong"));
            guest.Get(Page + "?ProClass=3");
            // On the points list (ProClass=3), a guest is told to log in first.
            Assert.Contains("请先登录！", Pay(guest, "Button1"));

            Browser member = Member();
            Site.Query("INSERT INTO ZL_Arrive (UserID, ArriveNO, ArrivePwd, Amount, State) VALUES (1, 'T-BIG', 'pw', 80, 0)");
            Add(member, "会员货", 1, "50");
            // The 80 coupon is worth more than the 50 cart, so it cannot be used.
            Assert.Contains("优惠券价格高于商品总价，无法使用！", Pay(member, "Button1", "T-BIG", "pw"));
            Add(member, "积分货", 1, "70", "3");
            Site.Query("UPDATE ZL_User SET UserPoint=55 WHERE UserID=1");
            member.Get(Page + "?ProClass=3");
            // A 70 points item against 55 points is refused, and the coupon stays unused (State
            // 0).
            Assert.Contains("对不起,您积分不够", Pay(member, "Button1"));
            Assert.Equal(0L, Site.Scalar("SELECT State FROM ZL_Arrive WHERE ArriveNO='T-BIG'"));
        }

        [Fact]
        public void AGoodCouponIsUsedOnceAndSendsTheMemberToPay()
        {
            Site.Query("INSERT INTO ZL_Arrive (UserID, ArriveNO, ArrivePwd, Amount, State) VALUES (1, 'T-GOOD', 'pw', 20, 0)");
            Browser b = Member();
            // Class "1'" is added to check the quote: in the delete link it shows as %27.
            Assert.Contains("ProClass=1%27\">删除", Add(b, "好券货", 1, "50", "1'"));
            string html = Pay(b, "Button1", "T-GOOD", "pw");
            Assert.Contains("优惠券使用成功！您的优惠券面值为：20。商品原价为：50.00。现价为：30.00", html);
            Assert.Contains("location='/User/Shopfee/Moneytop.aspx?ProClass=1\\u0027';", html);
            DataRow coupon = Site.Query("SELECT * FROM ZL_Arrive WHERE ArriveNO='T-GOOD'").Rows[0];
            Assert.Equal(1L, coupon["State"]);
            // A used coupon gets State 1 and a UseTime within the last minute.
            Assert.True(DateTime.Now - (DateTime)coupon["UseTime"] < TimeSpan.FromMinutes(1));

            // The same coupon is refused once it is used.
            Assert.Contains("优惠券编号或密码错误！", Pay(b, "Button1", "T-GOOD", "pw"));
        }

        [Fact]
        public void APointsOnlyCartGoesToPayWithAsManyPoints()
        {
            Browser b = Member();
            Add(b, "积分兑换", 1, "30", "3");
            Site.Query("UPDATE ZL_User SET UserPoint=29 WHERE UserID=1");
            // 29 points against a 30 points item is one short; with exactly 30, paying goes ahead.
            Assert.Contains("对不起,您积分不够", Pay(b, "Button2"));
            Site.Query("UPDATE ZL_User SET UserPoint=30 WHERE UserID=1");
            Pay(b, "Button2");
            Assert.Equal("/User/Shopfee/Moneytop.aspx", b.Address.AbsolutePath);
        }
    }
}
