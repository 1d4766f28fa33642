/*
 * Tests the zone page, which renders a member's space from a template and records views in
 * ZL_Sns_LookLog. The tests cover the owner viewing their own zone, another user's view being
 * logged once and then having its time refreshed, and the messages for a switched-off style and
 * for a missing template.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace EvreTix.Tests
{
    [Collection("Site")]
    public class ZoneTests
    {
        const string Page = "/User/UserZone/Zone_ShowList.aspx";

        [Fact]
        public void IndexAndLogPageShowTheMembersZoneAndTheOwnersLookIsNotLogged()
        {
            Browser b = new Browser();
            b.Login("member", "member123");
            b.Get(Page + "?id=1");
            Assert.Contains("<h1>member的空间</h1>", b.Html);
            Assert.Contains("真实姓名：张三", b.Html);
            Assert.Contains("返回EvreTix网上商城", b.Html);
            // A leftover "{$" would mean a template tag was not replaced.
            Assert.DoesNotContain("{$", b.Html);
            b.Get(Page + "?id=1&action=LogStyle");
            Assert.Contains("<h1>member的日志</h1>", b.Html);
            Assert.DoesNotContain("{$", b.Html);
            // The member viewing zone 1 leaves no look-log row for userid 1.
            Assert.Equal(0L, (long)Site.Scalar("SELECT COUNT(*) FROM ZL_Sns_LookLog WHERE userid=1"));
        }

        [Fact]
        public void AnotherMembersLookIsLoggedOnceThenItsTimeUpdated()
        {
            // Stores the password as lowercase hex MD5, the form the login compares against, so
            // the new user can log in.
            string pwd = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("viewer123"))).Replace("-", "").ToLower();
            Site.Query("INSERT INTO ZL_User (UserName, UserPwd) VALUES ('zoneviewer', '" + pwd + "')");
            long viewer = (long)Site.Scalar("SELECT UserID FROM ZL_User WHERE UserName='zoneviewer'");
            string rows = "SELECT COUNT(*) FROM ZL_Sns_LookLog WHERE lookid=1 AND userid=" + viewer;
            Browser b = new Browser();
            b.Login("zoneviewer", "viewer123");
            b.Get(Page + "?id=1");
            Assert.Contains("member的空间", b.Html);
            Assert.Equal(1L, (long)Site.Scalar(rows));
            // Backdating the row lets the second view's update be told apart from the first view,
            // while the row count stays at 1.
            Site.Query("UPDATE ZL_Sns_LookLog SET looktime='2000-01-01 00:00:00' WHERE userid=" + viewer);
            b.Get(Page + "?id=1&action=LogStyle");
            Assert.Equal(1L, (long)Site.Scalar(rows));
            Assert.NotEqual(new DateTime(2000, 1, 1), (DateTime)Site.Scalar("SELECT looktime FROM ZL_Sns_LookLog WHERE userid=" + viewer));
        }

        [Fact]
        public void SwitchedOffStyleAndMissingTemplateAnswerTheirMessages()
        {
            // Gives user 9005 a blog row for each style whose StyleState is 0.
            Site.Query("INSERT INTO ZL_Sns_BlogTable (UserID, StyleID) SELECT 9005, ID FROM ZL_Sns_BlogStyleTable WHERE StyleState=0");
            Browser b = new Browser();
            // A browser with no login gets the switched-off message at the start of the page.
            b.Get(Page + "?id=9005");
            Assert.StartsWith("未开启SNS个人空间", b.Html);
            b.Get(Page + "?id=1&action=PhotoStyle");
            // An action with no template answers only that message, with nothing else in the page.
            Assert.Equal("未找到模板页!", b.Html);
        }
    }
}
