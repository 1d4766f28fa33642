/*
 * Exercises the member order form. Login creates members on demand. Cart writes a cart and new
 * products straight into the database, points the Shopby cookie at that cart and loads the page.
 * Value and Options read inputs and lists from the Browser's last HTML, and Postback drives
 * ASP.NET events by naming an __EVENTTARGET and form fields. Tests cover the free-post and fee
 * text, how the address is prefilled, the region list cascade, loading another member's profile,
 * and what placing or refusing an order writes or leaves in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace EvreTix.Tests
{
    [Collection("Site")]
    public class OrderFormTests
    {
        const string Page = "/Shop/userOrderlist.aspx";

        /// <summary>Logs in the member, or a new member of that name (password member123) with its profile.</summary>
        static Browser Login(string name)
        {
            // The member is created only when the name is absent, so repeated calls and runs reuse
            // it.
            if (Site.Scalar("SELECT UserID FROM ZL_User WHERE UserName='" + name + "'") == null)
            {
                // The password is copied from the "member" row, which makes "member123" work for
                // every created name.
                Site.Query("INSERT INTO ZL_User (UserName, UserPwd, Email) SELECT '" + name + "', UserPwd, '" + name + "@example.com' FROM ZL_User WHERE UserName='member'");
                // Profile values are derived from the name ("<name>本人", "<name>的家"), so tests can
                // predict the prefilled fields.
                Site.Query("INSERT INTO ZL_UserBase (UserID, TrueName, Address, HomePhone, Mobile, ZipCode) SELECT UserID, '" + name + "本人', '" + name + "的家', '021-5555', '13900000000', '200000' FROM ZL_User WHERE UserName='" + name + "'");
            }
            Browser b = new Browser();
            b.Login(name, "member123");
            return b;
        }

        /// <summary>Gives the browser a cart (cookie Shopby) of new products, one line each, and opens the form.</summary>
        static string Cart(Browser b, params (string name, int proClass, int price, int num, int stock)[] lines)
        {
            // Each call makes a fresh cart number ("T" plus 32 hex digits), so carts never collide
            // across tests.
            string no = "T" + Guid.NewGuid().ToString("N");
            int total = 0;
            foreach (var l in lines)
                total += l.price * l.num;
            Site.Query("INSERT INTO ZL_Cart (Cartid, AllMoney, Addtime) VALUES ('" + no + "', " + total + ", datetime('now'))");
            foreach (var l in lines)
            {
                // Each line gets its own new product, with its own class and stock.
                Site.Query("INSERT INTO ZL_Commodities (Proname, ProUnit, ProClass, Stock, JisuanFs) VALUES ('" + l.name + "', '件', " + l.proClass + ", " + l.stock + ", 1)");
                // MAX(p.ID) picks the product just inserted, and the cart is found by its number.
                // Pronum, Shijia and AllMoney take the line's num, price and price × num.
                Site.Query("INSERT INTO ZL_CartPro (CartID, ProID, Pronum, Shijia, AllMoney, Proname) SELECT c.ID, MAX(p.ID), " + l.num + ", " + l.price + ", "
                    + l.price * l.num + ", '" + l.name + "' FROM ZL_Cart c, ZL_Commodities p WHERE c.Cartid='" + no + "'");
            }
            b.Cookies.Add(new Cookie("Shopby", "OrderNo=" + no, "/", "127.0.0.1"));
            // Loading the page leaves the form in b.Html for Value and Options.
            b.Get(Page);
            return no;
        }

        static string Value(Browser b, string id)
        {
            // Finds the first input tag whose id matches (with a space before "id") and returns
            // its decoded value. If there is no such tag or value, the result is an empty string.
            string tag = Regex.Match(b.Html, "<input[^>]* id=\"" + id + "\"[^>]*>").Value;
            return HttpUtility.HtmlDecode(Regex.Match(tag, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>The texts of a list's options, the selected one in brackets.</summary>
        static string Options(Browser b, string id)
        {
            // Takes the text from the list's opening tag up to the first "</select>"; Singleline
            // lets the match span lines.
            string list = Regex.Match(b.Html, "id=\"" + id + "\">(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            List<string> texts = new List<string>();
            foreach (Match m in Regex.Matches(list, "<option (selected=\"selected\" )?value=\"[^\"]*\">([^<]*)</option>"))
                texts.Add(m.Groups[1].Success ? "[" + m.Groups[2].Value + "]" : m.Groups[2].Value);
            return string.Join(",", texts);
        }

        static string Postback(Browser b, string target, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { { "__EVENTTARGET", target } };
            // Fields come in name, value pairs, and a repeated name keeps its last value. An odd
            // count throws an IndexOutOfRangeException on the final i + 1.
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            return b.Postback(form);
        }

        [Fact]
        public void TheFormShowsFreePostCountingClassTwoAndTheDefaultAddress()
        {
            Browser b = Login("member");
            // 150 (class 1) + 60 (class 2) = 210 reaches the free-post sum of 200, so class 2 is
            // counted.
            Cart(b, ("免邮普通品", 1, 150, 1, 10), ("免邮特价品", 2, 60, 1, 10));
            Assert.Contains("恭喜您已经达到系统[买200免邮]条件", b.Html);
            // The member's saved default address fills the receiver, street and mobile, and is the
            // selected entry in dddizhi.
            Assert.Equal("张三", Value(b, "Receiver"));
            Assert.Equal("天河路100号", Value(b, "Jiedao"));
            Assert.Equal("13800000000", Value(b, "Mobile"));
            Assert.StartsWith("[天河路100号]", Options(b, "dddizhi"));
            Assert.Contains("<b>联系人：</b></li><li style='width:75%'><input type=\"text\" name=\"txt_Linkman\" />", b.Html);
            // Province 北京 is selected, with its cities and districts loaded below it.
            Assert.Equal("[北京] 东城区,西城区,朝阳区,海淀区", Options(b, "DropDownList2") + " " + Options(b, "DropDownList3"));
        }

        [Fact]
        public void BelowTheSumTheFeeShowsAMemberWithoutAddressesGetsHisProfileAndAGuestLogsIn()
        {
            Browser b = Login("noaddress");
            // Class 1 at 150 plus class 3 at 60 still shows the 10 fee, unlike class 2 at 60 in
            // the previous test.
            Cart(b, ("收费普通品", 1, 150, 1, 10), ("收费积分品", 3, 60, 1, 10));
            Assert.Contains("<span id=\"lblYunFei\">10元</span>", b.Html);
            // A member with no saved addresses gets Mbool false and a single "默认信息" entry, and the
            // fields come from his profile.
            Assert.Equal("false", Value(b, "Mbool"));
            Assert.Equal("默认信息", Options(b, "dddizhi"));
            Assert.Equal("noaddress本人", Value(b, "Receiver"));
            Assert.Equal("noaddress的家", Value(b, "Jiedao"));
            Assert.Equal("noaddress@example.com", Value(b, "Email"));

            Browser guest = new Browser();
            Cart(guest, ("游客品", 1, 150, 1, 10));
            // A guest who opens the form is sent to the login page.
            Assert.Equal("/user/login.aspx", guest.Address.AbsolutePath);
            guest.Login("member", "member123", null);
            // Logging in there brings the guest back to the form, with the cart cookie still in
            // effect.
            Assert.Equal(Page, guest.Address.AbsolutePath);
            Assert.Contains("<span id=\"lblYunFei\">10元</span>", guest.Html);
        }

        [Fact]
        public void DeliveryASavedAddressAndTheRegionListsChange()
        {
            Browser b = Login("twoaddresses");
            Site.Query("INSERT INTO ZL_UserRecei (UserID, ReceivName, Provinces, Street, Email, phone, MobileNum, Zipcode, isDefault) SELECT UserID, '王五', '北京 北京', '长安街1号', 'w@example.com', '010-1', '', '100000', 0 FROM ZL_User WHERE UserName='twoaddresses'");
            // 赵六's row is flagged isDefault 1, yet the form opens on 王五, the first one inserted.
            Site.Query("INSERT INTO ZL_UserRecei (UserID, ReceivName, Provinces, Street, Email, phone, MobileNum, Zipcode, isDefault) SELECT UserID, '赵六', '辽宁 大连', '港湾街2号', 'z@example.com', '-', '13700000000', '116000', 1 FROM ZL_User WHERE UserName='twoaddresses'");
            // The highest id is 赵六's row, inserted last.
            long other = (long)Site.Scalar("SELECT MAX(ID) FROM ZL_UserRecei");
            Cart(b, ("快递品", 1, 20, 1, 10));
            Assert.Equal("王五", Value(b, "Receiver"));

            // On this 20 order, choosing delivery 2 shows a fee of 25.
            Postback(b, "Delivery", "Delivery", "2");
            Assert.Contains("<span id=\"lblYunFei\">25元</span>", b.Html);

            // Choosing a saved address refills every field and reselects its province and city in
            // the lists.
            Postback(b, "dddizhi", "dddizhi", other.ToString());
            Assert.Equal("赵六", Value(b, "Receiver"));
            Assert.Equal("港湾街2号", Value(b, "Jiedao"));
            Assert.Equal("13700000000", Value(b, "Mobile"));
            Assert.Contains("[辽宁]", Options(b, "DropDownList1"));
            // Dropping "沈阳," leaves just the selected 大连, so the compare holds with 沈阳 listed
            // before it.
            Assert.Equal("[大连] 中山区,西岗区", Options(b, "DropDownList2").Replace("沈阳,", "") + " " + Options(b, "DropDownList3"));

            // Province values are codes such as "440000", and city values are "province:city".
            // Each change refills the lists below it.
            Postback(b, "DropDownList1", "DropDownList1", "440000");
            Assert.Equal("[广州],深圳 荔湾区,越秀区,天河区", Options(b, "DropDownList2") + " " + Options(b, "DropDownList3"));
            Postback(b, "DropDownList2", "DropDownList2", "440000:440300");
            Assert.Equal("罗湖区,福田区,南山区", Options(b, "DropDownList3"));
        }

        [Fact]
        public void AnotherMembersProfileFillsTheFormAndAnUnknownNameIsAnswered()
        {
            Browser b = Login("forother");
            Cart(b, ("代购品", 1, 20, 1, 10));
            // An empty target posts as a button click, with otherUserButton carrying its text.
            Postback(b, "", "otherUser", "member", "otherUserButton", "读取");
            Assert.Equal("张三", Value(b, "Receiver"));
            Assert.Equal("朝阳区建国路1号", Value(b, "Jiedao"));
            Assert.Equal("010-12345678", Value(b, "Phone"));
            Assert.Contains("<span id=\"Remind\">member用户信息加载完成</span>", b.Html);
            // After loading another member's profile, no element in the page is left with
            // display:none.
            Assert.DoesNotContain("display:none", b.Html);

            Postback(b, "", "otherUser", "nobody", "otherUserButton", "读取", "Receiver", "留着");
            Assert.Contains("<span id=\"Remind\">无此用户，请核对后再输</span>", b.Html);
            // An unknown name only sets the message and keeps what was typed in the form.
            Assert.Equal("留着", Value(b, "Receiver"));
        }

        [Fact]
        public void PlacingTheOrderWritesItWithTheVipDiscountAndTiesTheCartToIt()
        {
            Browser b = Login("member");
            // Two units at 50 against stock 2, so the order uses up all of the stock.
            string no = Cart(b, ("下单品", 1, 50, 2, 2));
            Site.Query("UPDATE ZL_Commodities SET Integral=7 WHERE Proname='下单品'");
            Site.Query("INSERT INTO ZL_Commodities (Proname, ProUnit, ProClass, Stock) VALUES ('赠品', '个', 1, 5)");
            long gift = (long)Site.Scalar("SELECT MAX(ID) FROM ZL_Commodities");
            // The promotion gives the gift product and sets its price at 5.
            Site.Query("INSERT INTO ZL_Promotions (GetPresent, Presentmoney, PromoProlist, Promostart, Promoend) VALUES (1, 5, '" + gift + "', '2020-01-01', '2099-01-01')");
            // The gift is posted at 0.01, but the order line below shows 5.0, so its price comes
            // from the promotion.
            b.Post(Page, new Dictionary<string, string> { { "projuct", gift.ToString() }, { "projiectjiage" + gift, "0.01" } });
            Postback(b, "", "Button1", "提交订单", "DropDownList1", "110000", "DropDownList2", "110000:110100", "DropDownList3", "110105", "Receiver", "李四", "Jiedao", "体育西路9号", "Email", "li@example.com",
                "Phone", "020-8888", "Mobile", "13600000000", "ZipCode", "510620", "Delivery", "2", "Deliverytime", "3", "Invoiceneeds", "on", "Invoice", "某公司",
                "cbAdd", "on", "txt_Linkman", "李四", "txt_Remark", "别是垃圾");

            // A placed order redirects to OrderOver.aspx with the order number and province code
            // in the query.
            Assert.Equal("/Shop/OrderOver.aspx", b.Address.AbsolutePath);
            string orderNo = HttpUtility.ParseQueryString(b.Address.Query)["OrderCode"];
            Assert.Equal("110000", HttpUtility.ParseQueryString(b.Address.Query)["city"]);
            DataRow order = Site.Query("SELECT * FROM ZL_OrderInfo WHERE OrderNo='" + orderNo + "'").Rows[0];
            Assert.Equal(new object[] { "李四", "体育西路9号", "li@example.com", "020-8888", "13600000000", "510620", 2L, 3L, 1L, "某公司" },
                new[] { order["Receiver"], order["Jiedao"], order["Email"], order["Phone"], order["MobileNum"], order["ZipCode"], order["Delivery"], order["Deliverytime"], order["Invoiceneeds"], order["Invoice"] });
            // province and city keep the posted codes, while Shengfen, Chengshi and Diqu hold the
            // names they stand for.
            Assert.Equal(new object[] { "110000", "110000:110100", "北京", "北京", "朝阳区" }, new[] { order["province"], order["city"], order["Shengfen"], order["Chengshi"], order["Diqu"] });
            // 2 × 50 = 100 less the member's discount gives 90. Mobile is 0, while the mobile
            // number is stored in MobileNum. Integral 7 is the product's value.
            Assert.Equal(new object[] { 90.0, 1L, 1L, "member", 0L, 7L }, new[] { order["Ordersamount"], order["IsCount"], order["Userid"], order["AddUser"], order["Mobile"], order["Integral"] });

            // Stock 2 less the 2 ordered units leaves 0.
            Assert.Equal(0L, Site.Scalar("SELECT Stock FROM ZL_Commodities WHERE Proname='下单品'"));
            // The cart lines, gift included, are moved onto the order.
            Assert.Equal("下单品 2 50.0,赠品 1 5.0", Site.Scalar("SELECT group_concat(Proname || ' ' || Pronum || ' ' || Shijia) FROM ZL_CartPro WHERE Orderlistid=" + order["id"]));
            // The cart row itself is removed once the order is placed.
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM ZL_Cart WHERE Cartid='" + no + "'"));
            // The remark is stored with its last two characters masked.
            Assert.Equal("别是**", Site.Scalar("SELECT FieldValue FROM ZL_OrderFieldValue WHERE FieldName='Remark' AND OrderID=" + order["id"]));
            // With cbAdd on, the posted address is saved as the member's newest address and marked
            // default.
            DataRow saved = Site.Query("SELECT * FROM ZL_UserRecei WHERE UserID=1 ORDER BY ID DESC").Rows[0];
            Assert.Equal(new object[] { "李四", "北京 北京", "体育西路9号", 1L }, new[] { saved["ReceivName"], saved["Provinces"], saved["Street"], saved["isDefault"] });
        }

        [Fact]
        public void AnOrderIsRefusedForALineShortOfStockAnEmptyRequiredFieldOrNoCart()
        {
            Browser b = Login("refused");
            // Three units are wanted against a stock of 2.
            string no = Cart(b, ("紧缺品", 1, 30, 3, 2));
            Postback(b, "", "Button1", "提交订单", "txt_Linkman", "王");
            // The page names each product that is short and disables submitting. It writes no
            // order and keeps the cart.
            Assert.Contains("对不起，以下商品库存不足：紧缺品、请修改购买数量后再提交！", b.Html);
            Assert.Contains("disabled=\"disabled\"", b.Html);
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM ZL_OrderInfo WHERE AddUser='refused'"));
            Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM ZL_Cart WHERE Cartid='" + no + "'"));

            no = Cart(b, ("充足品", 1, 30, 1, 9));
            // Stock is enough here, but the linkman is empty.
            Postback(b, "", "Button1", "提交订单", "cbAdd", "on", "txt_Linkman", "");
            Assert.Contains("联系人不能为空!", b.Html);
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM ZL_OrderInfo WHERE AddUser='refused'"));
            Assert.Equal(9L, Site.Scalar("SELECT Stock FROM ZL_Commodities WHERE Proname='充足品'"));
            Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM ZL_Cart WHERE Cartid='" + no + "'"));
            // Refusing on an empty linkman also skips saving the address, although cbAdd is on.
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM ZL_UserRecei r JOIN ZL_User u ON r.UserID=u.UserID WHERE u.UserName='refused'"));

            // A new browser for the same member has no Shopby cookie, so it has no cart to order
            // from.
            Browser none = Login("refused");
            none.Get(Page);
            Postback(none, "", "Button1", "提交订单", "txt_Linkman", "王");
            Assert.Contains("对不起，您的购物车中没有商品！", none.Html);
        }
    }
}
