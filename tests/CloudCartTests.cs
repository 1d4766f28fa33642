/*
 * Drives the cloud-cart page through a Browser session and checks both the HTML it returns and the
 * rows it writes to the ZL_ tables. Helpers seed products by raw SQL, post to the cart as a
 * product page would, and read the cart back through the Shopby cookie. That cookie links a
 * browser to its ZL_Cart row and the ZL_CartPro lines joined to it. Each new Browser gets its own
 * cart, so tests compare carts side by side simply by creating more browsers. Redirect messages
 * are read from the browser's current address, so Message must run before the next request
 * replaces it.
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
    /// <summary>
    /// Tests in one xUnit collection run one after another, which these need since they all change
    /// the same site database.
    /// </summary>
    [Collection("Site")]
    public class CloudCartTests
    {
        const string Page = "/CloudCart.aspx";

        /// <summary>A cloud-cart product (class 5) on sale, 100 in stock, no limits, sold singly at its price; more = extra "Column=value" settings.</summary>
        static long Product(string name, double price, string more = "")
        {
            // ShiPrice is set to twice the given price and LinPrice to the price itself; the tests
            // expect LinPrice as the guest unit price, e.g. Product(..., 60) gives a 60 guest
            // line.
            Site.Query("INSERT INTO ZL_Commodities (Proname, ProUnit, ProClass, Stock, Sales, JisuanFs, Quota, DownQuota, Wholesaleone, Rateset, ShiPrice, LinPrice) VALUES ('" + name + "', '件', 5, 100, 1, 1, -1, -1, 1, 2, " + price * 2 + ", " + price + ")");
            // The new ID is found by name, so each name passed in must not already be in the table
            // or the cast may pick up another row.
            long id = (long)Site.Scalar("SELECT ID FROM ZL_Commodities WHERE Proname='" + name + "'");
            // more is spliced into the UPDATE as is, so it must be valid SET syntax such as
            // "Sales=0" or "Quota=5, DownQuota=2".
            if (more != "")
                Site.Query("UPDATE ZL_Commodities SET " + more + " WHERE ID=" + id);
            return id;
        }

        /// <summary>
        /// Looks up an existing product by ProCode; the cast throws if no row has that code.
        /// </summary>
        static long ByCode(string code)
        {
            return (long)Site.Scalar("SELECT ID FROM ZL_Commodities WHERE ProCode='" + code + "'");
        }

        /// <summary>Posts a product to the cart as a product page would.</summary>
        static string Add(Browser b, long id, int num, string prolist = "", string sus = null, string refurl = null)
        {
            // Attribute is always 蓝色 and lands in the line's Attribute column, as the first test
            // checks.
            Dictionary<string, string> form = new Dictionary<string, string> { { "id", id.ToString() }, { "Pronum", num.ToString() }, { "prolist", prolist }, { "Attribute", "蓝色" } };
            // The referral fields are sent only as a pair; the first test passes both
            // base64-encoded.
            if (sus != null)
            {
                form["sus"] = sus;
                form["refurl"] = refurl;
            }
            return b.Post(Page, form);
        }

        /// <summary>The message the page redirected to itself with (Mono sends the Location's UTF-8 bytes unencoded and the client reads them as Latin-1).</summary>
        static string Message(Browser b)
        {
            // The query is URL-decoded as UTF-8, turned back into raw bytes through ISO-8859-1 and
            // decoded again as UTF-8 to recover the Chinese text.
            string query = Encoding.UTF8.GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(HttpUtility.UrlDecode(b.Address.Query, Encoding.UTF8)));
            // Gives an empty string when the address holds no message ahead of a Proclass
            // parameter.
            return Regex.Match(query, "message=(.*)&Proclass=").Groups[1].Value;
        }

        static string CartNo(Browser b)
        {
            // The cookie value is "OrderNo=" plus the cart number; if no Shopby cookie exists the
            // indexer returns null and this throws.
            return b.Cookies.GetCookies(new Uri(Site.Url("/")))["Shopby"].Value.Replace("OrderNo=", "");
        }

        static DataTable Cart(Browser b)
        {
            return Site.Query("SELECT * FROM ZL_Cart WHERE Cartid='" + CartNo(b) + "'");
        }

        static DataTable Lines(Browser b)
        {
            // Lines come back in insert order, so Rows[0] is the first product added.
            return Site.Query("SELECT p.* FROM ZL_CartPro p JOIN ZL_Cart c ON p.CartID=c.ID WHERE c.Cartid='" + CartNo(b) + "' ORDER BY p.ID");
        }

        static Browser Member()
        {
            Browser b = new Browser();
            b.Login("member", "member123");
            return b;
        }

        /// <summary>
        /// reload first gets the page so the postback starts from a current render; false posts
        /// from the page last received, which the order test uses to submit a page rendered before
        /// its offer changed.
        /// </summary>
        static string Submit(Browser b, string linkman = "", bool reload = true)
        {
            if (reload)
                b.Get(Page);
            return b.Postback(new Dictionary<string, string> { { "Button1", "提交订单" }, { "txt_Linkman", linkman }, { "txt_Remark", "请尽快发货" } });
        }

        [Fact]
        public void AddingAProductMakesItsLineAtTheComputedPriceAndRecordsTheReferral()
        {
            // The expected 90 unit price is 100 less Recommend 10, and 189 is 2 × 90 plus the 5
            // per cent Rate under Rateset=3.
            long id = Product("云测：推荐价茶具", 100, "Recommend=10, Rateset=3, Rate=5");
            Browser b = new Browser();
            string html = Add(b, id, 2, "", Convert.ToBase64String(Encoding.UTF8.GetBytes("1")), Convert.ToBase64String(Encoding.UTF8.GetBytes("http://blog.example.com/tea")));

            Assert.Equal("购物车提示：商品已放入购物车。", Message(b));
            DataRow line = Lines(b).Rows[0];
            // A guest line carries the user name 游客 while the cart row says 匿名 with userid 0.
            Assert.Equal(new object[] { id, 2L, 90.0, 189.0, "蓝色", "游客" }, new[] { line["ProID"], line["Pronum"], line["Shijia"], line["AllMoney"], line["Attribute"], line["Username"] });
            DataRow cart = Cart(b).Rows[0];
            Assert.Equal(new object[] { 0L, "匿名", 2L, 189.0 }, new[] { cart["userid"], cart["Username"], cart["Pronum"], cart["AllMoney"] });
            Assert.Contains("<span id=\"alljiage\">189.00</span>", html);
            DataRow referral = Site.Query("SELECT * FROM ZL_ArticlePromotion WHERE CartProId=" + line["ID"]).Rows[0];
            // The referral row is keyed to the cart line, with PromotionUserId 1 from the decoded
            // sus value and the URL stored decoded.
            Assert.Equal(new object[] { 1L, "http://blog.example.com/tea", 0L }, new[] { referral["PromotionUserId"], referral["PromotionUrl"], referral["IsEnable"] });

            // Adding the same product again merges into the one line: 3 × 90 plus 5 per cent is
            // 283.5.
            Add(b, id, 1);
            Assert.Equal(new object[] { 1, 3L, 283.5 }, new[] { Lines(b).Rows.Count, Lines(b).Rows[0]["Pronum"], Lines(b).Rows[0]["AllMoney"] });
            // With Rateset=1 the rate comes off instead: 2 × 100 less 5 per cent is 190.
            Assert.Contains("<td>190.00</td><td>0</td><td>190.00</td>", Add(new Browser(), Product("云测：减税率茶具", 100, "Rateset=1, Rate=5"), 2)); // the line shows the amount it stores

        }

        [Fact]
        public void TheQuantityIsClampedToTheProductsLimits()
        {
            long id = Product("云测：限购壶", 10, "Quota=5, DownQuota=2");
            Browser b = new Browser();
            // 8 is cut to Quota 5, then 1 is raised to DownQuota 2, and the two adds sum to 7 on
            // one line.
            Add(b, id, 8);
            Assert.Equal("购物车提示：购买数量超过限购数量，已改为5! 商品已放入购物车。", Message(b));
            Add(b, id, 1);
            Assert.Equal("购物车提示：购买数量低于最低购买数量，已改为2! 商品已放入购物车。", Message(b));
            Assert.Equal(7L, Lines(b).Rows[0]["Pronum"]);
        }

        [Fact]
        public void WholesaleTiersMemberAndFestivalPricesSetTheUnitPrice()
        {
            // Tier pairs read quantity|price; the first festival period is not current, so
            // FestlPrice has no effect until the period is widened below.
            long id = Product("云测：批发咖啡豆", 60, "Wholesales=1, Wholesalesinfo='10|55,50|50,100|45', FestPeriod='2024-10-01|2024-10-07', FestlPrice=40, UserPrice='58'");
            Browser guest = new Browser(), member = Member(), bulk = new Browser();
            Add(guest, id, 1);
            Add(member, id, 1);
            Add(bulk, id, 50);
            // The guest pays LinPrice 60, the member UserPrice 58, and 50 units hit the 50|50
            // tier.
            Assert.Equal(new object[] { 60.0, 58.0, 50.0 }, new[] { Lines(guest).Rows[0]["Shijia"], Lines(member).Rows[0]["Shijia"], Lines(bulk).Rows[0]["Shijia"] });
            Assert.Equal("member", Cart(member).Rows[0]["Username"]);

            Site.Query("UPDATE ZL_Commodities SET FestPeriod='2020-01-01|2099-01-01' WHERE ID=" + id);
            Browser festival = new Browser();
            Add(festival, id, 1);
            Assert.Equal(40.0, Lines(festival).Rows[0]["Shijia"]);
            // Wholesaleone=0 stops single sales, so an add below the first tier of 10 is refused.
            Site.Query("UPDATE ZL_Commodities SET Wholesaleone=0 WHERE ID=" + id);
            Add(festival, id, 5);
            Assert.Equal("购物车提示：该商品不单独销售，购买数量未达到批发起购数量！", Message(festival));
            Add(festival, id, 10);
            Assert.Equal("购物车提示：商品已按批发数量放入购物车。", Message(festival));
            // The line keeps 11 units at the latest unit price 55, but AllMoney accumulates per
            // add: 40 from the festival unit plus 10 × 55 gives 590, not 11 × 55.
            Assert.Equal(new object[] { 11L, 55.0, 590.0 }, new[] { Lines(festival).Rows[0]["Pronum"], Lines(festival).Rows[0]["Shijia"], Lines(festival).Rows[0]["AllMoney"] });

            // A scheme with SIAgio 85 from one unit up discounts the line; the row shows 20 × 55 =
            // 1100, the factor as 8.5 and 1100 × 0.85 = 935, so the tier price wins over the open
            // festival price at 20 units.
            Site.Query("UPDATE ZL_Commodities SET Wholesalesinfo='10|55' WHERE ID=" + id + "; INSERT INTO ZL_Scheme (SName, ObjectID) VALUES ('云测八五折', " + id + "); INSERT INTO ZL_SchemeInfo (SchemeID, SINum, SIAgio) SELECT MAX(ID), 1, 85 FROM ZL_Scheme");
            Assert.Contains("<td>1100.00</td><td>8.5</td><td>935.00</td>", Add(new Browser(), id, 20));
        }

        [Fact]
        public void ABundleNeedsExactlyItsBoundItemsAndCostsTheirPrices()
        {
            // The passing add shows box YG003 takes exactly pot YG001 and beans YG002; filter
            // YG004 is not one of them.
            long box = ByCode("YG003"), pot = ByCode("YG001"), beans = ByCode("YG002"), filter = ByCode("YG004");
            Browser b = new Browser();
            Assert.Contains("请选择规定数量的捆绑商品！", Add(b, box, 1, pot.ToString()));
            Assert.Contains("所选的捆绑商品与该商品不符！", Add(b, box, 1, pot + "," + filter));
            // Neither refused add creates a cart, so no Shopby cookie is set.
            Assert.Null(b.Cookies.GetCookies(new Uri(Site.Url("/")))["Shopby"]);

            string html = Add(b, box, 1, pot + "," + beans);
            DataRow line = Lines(b).Rows[0];
            // Bindpro stores the posted id list as given.
            Assert.Equal(new object[] { pot + "," + beans, 180.0, 180.0 }, new[] { line["Bindpro"], line["Shijia"], line["AllMoney"] });
            Assert.Contains("<font color=green>[绑]</font>", html);
            Assert.Contains("<br />+ 云购：咖啡豆(500克)", html);
        }

        [Fact]
        public void AProductNotOnSaleOrOutOfStockIsNotAdded()
        {
            Browser b = new Browser();
            Add(b, Product("云测：停售杯", 10, "Sales=0"), 1);
            Assert.Equal("对不起，该商品已停止销售！", Message(b));
            Add(b, Product("云测：缺货杯", 10, "Stock=0"), 1);
            Assert.Equal("对不起，该商品库存不足！", Message(b));
            // Neither refusal adds a line.
            Assert.Empty(Lines(b).Rows);
        }

        [Fact]
        public void TheCartShowsItsLinesTotalsPagesAndOffers()
        {
            long gift = Product("云测：赠品杯", 8);
            // The offer covers totals from 100 up to below 1000, lets the buyer take the gift for
            // 5 and grants 30 points.
            Site.Query("INSERT INTO ZL_Promotions (Promoname, Pricetop, Priceend, GetPresent, Presentmoney, IntegralTure, Integral, PromoProlist, Promostart, Promoend) VALUES ('云测满额礼', 100, 1000, 1, 5, 1, 30, '" + gift + "', '2020-01-01', '2099-01-01')");
            long promotion = (long)Site.Scalar("SELECT ID FROM ZL_Promotions WHERE Promoname='云测满额礼'");
            Browser b = new Browser();
            for (int i = 1; i <= 11; i++)
                Add(b, Product("云测：分页" + i, 10, i == 1 ? "Preset='" + promotion + "'" : ""), 1);
            // A ProClass 1 product is not a cloud-cart item, so the cart stays at 11 lines and
            // 110.
            Add(b, Product("云测：非云购品", 10, "ProClass=1"), 1);

            string html = b.Get(Page);
            Assert.Equal(11, Lines(b).Rows.Count);
            Assert.Equal(110.0, Cart(b).Rows[0]["AllMoney"]);
            // The first page lists ten lines and the second the eleventh, so the span named
            // PageSize carries the page count 2.
            Assert.Equal(10, Regex.Matches(html, "云测：分页\\d+").Count);
            Assert.Contains("<span id=\"Allnum\">11</span>", html);
            Assert.Contains("<span id=\"PageSize\">2</span>", html);
            Assert.Contains("<span id=\"alljiage\">110.00</span>", html);
            Assert.Contains("100≤订单总价格＜1000 可享受 [云测满额礼]: 可以￥5.00元超值换购以下礼品中任一款并获得 30 积分", html);
            Assert.Contains("id=\"jifen\" name=\"jifen\" value=\"30\"", html);
            Assert.Contains("<td>云测：赠品杯</td><td>8.00</td><td><select name=\"projiectjiage" + gift + "\"><option value=5>￥5.00</option></select></td>", html);

            html = b.Get(Page + "?CurrentPage=2");
            Assert.Equal(1, Regex.Matches(html, "云测：分页\\d+").Count);
            Assert.Contains("<span id=\"Nowpage\">2</span>", html);
            // Both query values are echoed HTML-encoded, the message as text and Proclass inside
            // an attribute.
            html = b.Get(Page + "?message=" + HttpUtility.UrlEncode("<满减>活动") + "&Proclass=a%22b");
            Assert.Contains(">&lt;满减&gt;活动</span>", html);
            Assert.Contains("&amp;Proclass=a%22b\">", html);
        }

        [Fact]
        public void RemovingALineDropsItAndTheCartTotals()
        {
            Browser b = new Browser();
            Add(b, Product("云测：留下的", 30), 2);
            Add(b, Product("云测：删掉的", 15.5), 1);
            long cid = (long)Lines(b).Rows[1]["ID"];
            // A different browser has another cart cookie, so its delete request leaves this
            // cart's line in place.
            new Browser().Get(Page + "?menu=del&cid=" + cid + "&Proclass=5");
            Assert.Equal(2, Lines(b).Rows.Count);

            string html = b.Get(Page + "?menu=del&cid=" + cid + "&Proclass=5");
            Assert.Equal("已从购物车删除编号为" + cid + "的商品！", Message(b));
            Assert.Equal(1, Lines(b).Rows.Count);
            // The cart row is recalculated from what remains: 2 × 30 = 60.
            Assert.Equal(new object[] { 2L, 60.0 }, new[] { Cart(b).Rows[0]["Pronum"], Cart(b).Rows[0]["AllMoney"] });
            Assert.DoesNotContain("删掉的", html);
        }

        [Fact]
        public void SubmittingRefusesAGuestAnEmptyCartASmallTotalAndTooLittleStock()
        {
            Browser guest = new Browser();
            Add(guest, Product("云测：游客品", 50), 1);
            // A guest submit goes to the login page, and logging in from there returns to the
            // cart.
            Submit(guest);
            Assert.Equal("/user/login.aspx", guest.Address.AbsolutePath.ToLower());
            guest.Login("member", "member123", null);
            Assert.Equal(Page, guest.Address.AbsolutePath);

            Browser member = Member();
            Assert.Contains("购物车没有需要支付的商品！", Submit(member));
            long id = Product("云测：小额品", 5);
            Add(member, id, 1);
            // One unit at 5 is under the minimum order amount of 10 that the message names.
            Assert.Contains("没有达到系统最小订单金额[10]元", Submit(member));
            Add(member, id, 2);
            Site.Query("UPDATE ZL_Commodities SET Stock=2 WHERE ID=" + id);
            // The second add brings the line to 3 units while stock is now 2, so the stock check
            // refuses and the line keeps Orderlistid 0.
            Assert.Contains("alert('购买失败!云测：小额品库存不足,现库存只有2');", Submit(member));
            Assert.Equal(0L, Lines(member).Rows[0]["Orderlistid"]);
        }

        [Fact]
        public void SubmittingWritesTheOrderDropsStockAndTiesTheLines()
        {
            // JisuanFs=0 marks a product whose stock the order does not reduce: 10 − 3 gives 7 for
            // the counted one, while the other stays at 10.
            long counted = Product("云测：计库存", 30, "Stock=10"), uncounted = Product("云测：不计库存", 30, "Stock=10, JisuanFs=0");
            Browser b = Member();
            Add(b, counted, 3);
            Add(b, uncounted, 1);
            // The promotion is linked only after the adds, so the page being posted predates it,
            // yet the order still gets its 50 points.
            Site.Query("UPDATE ZL_Commodities SET Preset=(SELECT ID FROM ZL_Promotions WHERE Promoname='满百送积分') WHERE ID=" + counted);
            long cartId = (long)Cart(b).Rows[0]["ID"];
            // Lines already tied to an unpaid order 40000 are retied on submit, and that order row
            // is deleted.
            Site.Query("INSERT INTO ZL_OrderInfo (id, OrderNo) VALUES (40000, '未付'); UPDATE ZL_CartPro SET Orderlistid=40000 WHERE CartID=" + cartId);

            Submit(b, "李四", false); // from the page shown before the offer applied
            Assert.Equal("/OrderOver.aspx", b.Address.AbsolutePath);
            string orderNo = b.Address.Query.Replace("?OrderCode=", "");
            Assert.StartsWith("CT", orderNo);
            DataRow order = Site.Query("SELECT * FROM ZL_OrderInfo WHERE OrderNo='" + orderNo + "'").Rows[0];
            // Ordersamount 120 is 3 × 30 plus 1 × 30.
            Assert.Equal(new object[] { 1L, "member", 8L, 120.0, 50L }, new[] { order["Userid"], order["Rename"], order["Ordertype"], order["Ordersamount"], order["Integral"] });
            Assert.Equal("李四", Site.Scalar("SELECT FieldValue FROM ZL_OrderFieldValue WHERE FieldName='Linkman' AND OrderID=" + order["id"]));
            Assert.Equal(new object[] { 7L, 10L }, new[] { Site.Scalar("SELECT Stock FROM ZL_Commodities WHERE ID=" + counted), Site.Scalar("SELECT Stock FROM ZL_Commodities WHERE ID=" + uncounted) });
            Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM ZL_CartPro WHERE CartID=" + cartId + " AND Orderlistid=" + order["id"]));
            Assert.Equal(0, Cart(b).Rows.Count);
            Assert.Null(Site.Scalar("SELECT id FROM ZL_OrderInfo WHERE id=40000"));
        }
    }
}
