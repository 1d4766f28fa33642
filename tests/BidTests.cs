/*
 * Drives two manager endpoints, SetBid and pay.aspx, and the download page through Browser and
 * Site. Each bidding test inserts its own ZL_CommonModel row and reads columns back with Column.
 * The download tests build links in the form each seeded download server expects, then check the
 * response headers and body.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace EvreTix.Tests
{
    [Collection("Site")]
    public class BidTests
    {
        const string SetBid = "/EvreTix.WebSite/Ajax/SighnCallEP/SetBid.aspx";
        const string Pay = "/zaldaRa/____/Admin/Shop/pay.aspx";
        const string File = "/UploadFiles/DownFile/demo.txt";

        /// <summary>The site creates its database on its first query: let it come before the tests' own queries.</summary>
        public BidTests()
        {
            // The constructor requests SetBid once so the site has created its database before any
            // Site.Query runs.
            new Browser().Get(SetBid);
        }

        /// <summary>A content item of its own: inputer member, with the given bidding state, list and money.</summary>
        static long NewContent(int isBid, string list, double money)
        {
            Site.Query("INSERT INTO ZL_CommonModel (Inputer, IsBid, ComplianceUserList, BidMoney) VALUES ('member', " + isBid + ", '" + list + "', " + money + ")");
            // MAX(GeneralID) picks the row just inserted; tests in the Site collection run one at
            // a time, so no other insert can come between.
            return (long)Site.Scalar("SELECT MAX(GeneralID) FROM ZL_CommonModel");
        }

        static object Column(long id, string column)
        {
            return Site.Scalar("SELECT " + column + " FROM ZL_CommonModel WHERE GeneralID=" + id);
        }

        [Fact]
        public void SetBidMenusChangeTheListTheWinnerAndTheEnd()
        {
            long id = NewContent(1, "5", 0);
            Browser b = new Browser();
            b.Login("admin", "admin888", "/zaldaRa/____/Login.aspx");
            // Each menu value acts on user 1 and this item; the calls run in order, each on the
            // state the previous one left.
            string url = SetBid + "?ContentID=" + id + "&UserID=1&menu=";
            Assert.Contains("设置成功!", b.Get(url + "Comp"));
            // Comp appends the user to the list "5", giving "5,1"; NoComp removes it again.
            Assert.Equal("5,1", Column(id, "ComplianceUserList"));
            b.Get(url + "NoComp");
            Assert.Equal("5", Column(id, "ComplianceUserList"));
            b.Get(url + "Succ");
            Assert.Equal(1L, Column(id, "SuccessfulUserID"));
            b.Get(url + "NoSucc");
            Assert.Equal(0L, Column(id, "SuccessfulUserID"));
            Assert.Contains("设置成功!", b.Get(url + "Sett"));
            // Sett moves IsBid from 1 to 2.
            Assert.Equal(2L, Column(id, "IsBid"));
        }

        [Fact]
        public void SetBidRefusesAGuestANonBiddingItemAnUnknownMenuMemberAndItem()
        {
            long id = NewContent(0, "", 0);
            Browser b = new Browser();
            // Without a manager cookie the request ends on the manager login page, and the item is
            // left untouched.
            b.Get(SetBid + "?ContentID=" + id + "&UserID=1&menu=Sett");
            Assert.Equal("/zaldaRa/____/Login.aspx", b.Address.AbsolutePath);
            Assert.Equal(0L, Column(id, "IsBid"));
            b.Login("admin", "admin888", "/zaldaRa/____/Login.aspx");
            // An item with IsBid 0 is refused before the menu acts, so its list stays empty.
            Assert.Contains("非竞标项目不允许提交！", b.Get(SetBid + "?ContentID=" + id + "&UserID=1&menu=Comp"));
            Assert.Equal("", Column(id, "ComplianceUserList"));
            Assert.Contains("提交失败！此参数系统不接受！", b.Get(SetBid + "?ContentID=" + id + "&UserID=1&menu=Nothing"));
            Assert.Contains("提交失败！此用户不存在！", b.Get(SetBid + "?ContentID=" + id + "&UserID=999&menu=Comp"));
            Assert.Contains("提交失败！没有找到数据！", b.Get(SetBid + "?ContentID=999999&UserID=1&menu=Comp"));
        }

        [Fact]
        public void PayAddTakesAndMinusGivesMoneyWithALogRow()
        {
            long id = NewContent(1, "", 100);
            Browser b = new Browser();
            b.Login("admin", "admin888", "/zaldaRa/____/Login.aspx");
            // live=add takes num off BidMoney (100 to 95) and live=minus adds it back (95 to 98);
            // each call writes one ZL_BigLog row.
            Assert.Contains("操作成功！张三扣除5元！", b.Get(Pay + "?live=add&id=" + id + "&num=5&name=" + Uri.EscapeDataString("张三")));
            Assert.Equal(95.0, Convert.ToDouble(Column(id, "BidMoney")));
            Assert.Contains("操作成功！O\\u0027Brien加3元！", b.Get(Pay + "?live=minus&id=" + id + "&num=3&name=O'Brien"));
            Assert.Equal(98.0, Convert.ToDouble(Column(id, "BidMoney")));
            var log = Site.Query("SELECT num, title, type, userID FROM ZL_BigLog WHERE Cid=" + id + " ORDER BY ID");
            Assert.Equal(2, log.Rows.Count);
            Assert.Equal(new object[] { 5L, "张三扣除5元", "add", 1L }, log.Rows[0].ItemArray);
            Assert.Equal(new object[] { 3L, "O'Brien加3元", "minus", 1L }, log.Rows[1].ItemArray);
        }

        [Fact]
        public void PaySendsAGuestToTheManagerLoginAndRefusesIdZero()
        {
            long id = NewContent(1, "", 100);
            long logs = (long)Site.Scalar("SELECT COUNT(*) FROM ZL_BigLog");
            Browser b = new Browser();
            b.Get(Pay + "?live=add&id=" + id + "&num=5&name=x");
            Assert.Equal("/zaldaRa/____/Login.aspx", b.Address.AbsolutePath);
            Assert.Equal(100.0, Convert.ToDouble(Column(id, "BidMoney")));
            b.Login("admin", "admin888", "/zaldaRa/____/Login.aspx");
            // id=0 is refused, and the log row count stays unchanged.
            Assert.Contains("操作失败！非法提交！", b.Get(Pay + "?live=add&id=0&num=5&name=x"));
            Assert.Equal(logs, (long)Site.Scalar("SELECT COUNT(*) FROM ZL_BigLog"));
        }

        /// <summary>The downfile link of a server (initial rows: 1 Base64, 2 keyed DES, 3 RSA, 4 Base64 with time), URL-encoded.</summary>
        static string Link(int sid, string url)
        {
            string key = (string)Site.Scalar("SELECT EncryptKey FROM ZL_DownServer WHERE ServerID=" + sid);
            // cipher starts as the plain bytes, so servers 1 and 4 receive only the Base64 of the
            // URL.
            byte[] data = Encoding.UTF8.GetBytes(url), cipher = data;
            if (sid == 2)
            {
                // For server 2, the MD5 of EncryptKey gives 16 bytes: the first 8 are the DES key
                // and the last 8 the IV.
                byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key)), k = new byte[8], iv = new byte[8];
                Array.Copy(hash, 0, k, 0, 8);
                Array.Copy(hash, 8, iv, 0, 8);
                cipher = DES.Create().CreateEncryptor(k, iv).TransformFinalBlock(data, 0, data.Length);
            }
            if (sid == 3)
            {
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(key);
                // false selects PKCS#1 v1.5 padding rather than OAEP.
                cipher = rsa.Encrypt(data, false);
            }
            // The Base64 text is escaped because it can contain +, / and =.
            return "/downfile.aspx?sid=" + sid + "&rooturl=" + Uri.EscapeDataString(Convert.ToBase64String(cipher));
        }

        static string Stamp(int minutesAgo)
        {
            // Server 4 links end in "|" followed by a local time; a stamp 0 minutes old is
            // accepted and one 31 minutes old is refused.
            return "|" + DateTime.Now.AddMinutes(-minutesAgo).ToString("yyyy-MM-dd HH:mm:ss");
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void DownfileSendsTheFileOfEachServer(int sid)
        {
            Browser b = new Browser();
            b.Login("member", "member123");
            b.Get(Link(sid, File + (sid == 4 ? Stamp(0) : "")));
            Assert.Contains("attachment; filename=demo.txt", b.Response.Headers["Content-Disposition"]);
            Assert.Equal("EvreTix 下载示例文件\n", b.Html);
        }

        [Fact]
        public void DownfileRefusesAnExpiredLinkAGroupOutsideReadRootAndAFileOutsideTheUploads()
        {
            Browser b = new Browser();
            // Before login, even a fresh link is refused for lack of permission.
            Assert.Contains("您的权限不够,无法下载此文件！", b.Get(Link(4, File + Stamp(0))));
            b.Login("member", "member123");
            Assert.Contains("文件读取错误！", b.Get(Link(4, File + Stamp(31))));
            // A path outside the uploads folder, web.config, is answered as missing for both
            // servers.
            Assert.Contains("文件不存在！", b.Get(Link(4, "/web.config" + Stamp(0))));
            Assert.Contains("文件不存在！", b.Get(Link(1, "/web.config")));
            // No Content-Disposition header means no file was sent.
            Assert.Null(b.Response.Headers["Content-Disposition"]);
        }
    }
}
