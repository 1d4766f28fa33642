/*
 * Tests the subscription page against the shared site. Each test starts from Member(), which logs
 * in and clears the member's subscription rows. The test then opens the page with an ids query,
 * which adds rows, drives the grid and buttons through postbacks and checks the resulting rows
 * directly in the database.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace EvreTix.Tests
{
    [Collection("Site")]
    public class SubscriptionTests
    {
        const string Page = "/EvreTix.WebSite/User/MySubscription.aspx";

        /// <summary>The member, logged in (which creates the database), with no subscriptions yet.</summary>
        static Browser Member()
        {
            Browser b = new Browser();
            b.Login("member", "member123");
            // The delete comes after the login because the login is what creates the database on a
            // first run.
            Site.Query("DELETE FROM ZL_MySubscription WHERE User_Name='member'");
            return b;
        }

        /// <summary>
        /// Returns null when the member has no row for that item, which is how the test checks a
        /// deletion.
        /// </summary>
        static object Row(string column, int item)
        {
            return Site.Scalar("SELECT " + column + " FROM ZL_MySubscription WHERE User_Name='member' AND Reference_ID=" + item);
        }

        /// <summary>Clicks the first grid link with this text, as its __doPostBack would.</summary>
        static void Click(Browser b, string link, Dictionary<string, string> form = null)
        {
            // Quotes in the rendered link are HTML-encoded as &#39;. If nothing matches, both
            // groups are empty and the postback carries an empty event target.
            Match m = Regex.Match(b.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)\">" + link + "<");
            form = form ?? new Dictionary<string, string>();
            // ASP.NET reads these two fields to raise the clicked link's command on the server.
            form["__EVENTTARGET"] = m.Groups[1].Value;
            form["__EVENTARGUMENT"] = m.Groups[2].Value;
            b.Postback(form);
        }

        [Fact]
        public void SubscribesToEachItemAndRefusesTheRest()
        {
            Browser b = Member();
            // ids=1,2 adds one row per item with the asserted defaults: Order_Type 4 and Period 1.
            b.Get(Page + "?ids=1,2");
            Assert.Contains("商城新品周刊", b.Html);
            Assert.Contains("会员优惠月报", b.Html);
            Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM ZL_MySubscription WHERE User_Name='member' AND Order_Type=4 AND Period=1 AND Email='member@example.com' AND Tel='010-12345678'"));

            // A repeated id, an unknown id and no ids each answer a message, and the row count
            // stays at 2.
            b.Get(Page + "?ids=1");
            Assert.Contains("您已有订阅信息或关注订阅信息！", b.Html);
            b.Get(Page + "?ids=99");
            Assert.Contains("没有这个内容！", b.Html);
            b.Get(Page);
            Assert.Contains("请选择订阅内容！", b.Html);
            Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM ZL_MySubscription WHERE User_Name='member'"));
        }

        [Fact]
        public void EditsRefusesPeriodZeroAndDeletes()
        {
            Browser b = Member();
            b.Get(Page + "?ids=1");
            // Editing puts the first data row into edit mode; its inputs are named with the ctl02
            // prefix.
            Click(b, "编辑");
            Dictionary<string, string> form = new Dictionary<string, string> { { "GridView1$ctl02$txtPeriod", "0" },
                { "GridView1$ctl02$txtStart_Date", "2030-01-02" }, { "GridView1$ctl02$txtTel", "021-7654321" }, { "GridView1$ctl02$txtEmail", "new@example.com" } };
            // A period of 0 is refused and the stored period stays at 1.
            Click(b, "更新", form);
            Assert.Contains("订阅期限不能为0！", b.Html);
            Assert.Equal(1L, Row("Period", 1));

            // The same field values with period 3 are accepted, and every edited column is checked
            // in the database.
            form["GridView1$ctl02$txtPeriod"] = "3";
            Click(b, "更新", form);
            Assert.Equal(3L, Row("Period", 1));
            Assert.Equal(new DateTime(2030, 1, 2), Row("Start_Date", 1));
            Assert.Equal("021-7654321", Row("Tel", 1));
            Assert.Equal("new@example.com", Row("Email", 1));
            Assert.Contains("2030-01-02", b.Html);

            // Deleting removes the row, so Row returns null.
            Click(b, "删除");
            Assert.Null(Row("Id", 1));
        }

        [Fact]
        public void PaysPeriodTimesPriceOnlyWithEnoughMoney()
        {
            Browser b = Member();
            b.Get(Page + "?ids=1,2");
            // Item 1 now runs for two periods and item 2 for one. A purse of 15 is too little, so
            // nothing is charged and Order_Type stays 4.
            Site.Query("UPDATE ZL_MySubscription SET Period=2 WHERE User_Name='member' AND Reference_ID=1");
            Site.Query("UPDATE ZL_User SET DummyPurse=15 WHERE UserName='member'");
            b.Postback(new Dictionary<string, string> { { "Button1", "付款订阅" } });
            Assert.Contains("您的虚拟金钱不够！", b.Html);
            Assert.Equal(15.0, Convert.ToDouble(Site.Scalar("SELECT DummyPurse FROM ZL_User WHERE UserName='member'")));
            Assert.Equal(4L, Row("Order_Type", 1));

            Site.Query("UPDATE ZL_User SET DummyPurse=100 WHERE UserName='member'");
            b.Postback(new Dictionary<string, string> { { "Button1", "付款订阅" } });
            Assert.Contains("订阅成功！", b.Html);
            // A purse of 100 is charged 40 and ends at 60, and both rows move to Order_Type 1.
            Assert.Equal(60.0, Convert.ToDouble(Site.Scalar("SELECT DummyPurse FROM ZL_User WHERE UserName='member'")));
            Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM ZL_MySubscription WHERE User_Name='member' AND Order_Type=1"));
        }

        [Fact]
        public void FollowsEachSubscription()
        {
            Browser b = Member();
            b.Get(Page + "?ids=1,2");
            // The follow button sets Order_Type 0 on both rows.
            b.Postback(new Dictionary<string, string> { { "Button2", "关注" } });
            Assert.Contains("关注成功！", b.Html);
            Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM ZL_MySubscription WHERE User_Name='member' AND Order_Type=0"));
        }
    }
}
