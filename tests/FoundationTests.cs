/*
 * Checks three site pages through a Browser. The visit counter adds one ZL_VisitCounter row per
 * call. The Word export fills a named template with key:value pairs and refuses names outside its
 * template folder. Both login pages set their state cookie only on a correct password and honour a
 * return URL only on the same host.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// Shares the Site collection so these run apart from the cart tests that change the same
    /// database.
    /// </summary>
    [Collection("Site")]
    public class FoundationTests
    {
        [Fact]
        public void CallCounterRecordsOneVisit()
        {
            long before = (long)Site.Scalar("SELECT COUNT(*) FROM ZL_VisitCounter");
            Browser b = new Browser();
            b.Get("/User/CallCounter.aspx");
            Assert.Equal(HttpStatusCode.OK, b.Response.StatusCode);
            Assert.Equal(before + 1, (long)Site.Scalar("SELECT COUNT(*) FROM ZL_VisitCounter"));
        }

        [Fact]
        public void OutToWordReplacesTheValues()
        {
            Browser b = new Browser();
            // jsonData is a comma-separated list of key:value pairs; each key's $-prefixed
            // placeholder is replaced with its value inside w:t runs.
            b.Get("/OutToWord.aspx?template=Order&jsonData=OrderNo:20261210001,Receiver:" + Uri.EscapeDataString("张三"));
            Assert.Equal("application/msword", b.Response.ContentType);
            Assert.Contains("attachment; filename=Order.doc", b.Response.Headers["Content-disposition"]);
            Assert.Contains("<w:t>20261210001</w:t>", b.Html);
            Assert.Contains("<w:t>张三</w:t>", b.Html);
            Assert.DoesNotContain("$OrderNo", b.Html);
        }

        [Theory]
        [InlineData("Nothing")]
        [InlineData("../../config/FreePost")]
        public void OutToWordAnswersATemplateNotInItsFolder(string template)
        {
            Browser b = new Browser();
            b.Get("/OutToWord.aspx?template=" + template + "&jsonData=a:1");
            // A missing name and one climbing out of the folder with ../ get the same not-found
            // text and no Word download.
            Assert.Contains("模板:" + template + "不存在", b.Html);
            Assert.NotEqual("application/msword", b.Response.ContentType);
        }

        [Theory]
        [InlineData("/user/login.aspx", "member", "member123", "UserState")]
        [InlineData("/zaldaRa/____/Login.aspx", "admin", "admin888", "ManageState")]
        public void LoginRefusesAWrongPasswordAndReturnsWithinTheSiteAfterAGoodOne(string page, string name, string password, string cookie)
        {
            string returnUrl = "/User/CallCounter.aspx";
            Browser b = new Browser();
            b.Login(name, "wrong", page + "?ReturnUrl=" + Uri.EscapeDataString(returnUrl));
            Assert.Contains("用户名或密码错误！", b.Html);
            // A refused login leaves no state cookie.
            Assert.Null(b.Cookies.GetCookies(new Uri(Site.Url("/")))[cookie]);

            b.Login(name, password, page + "?ReturnUrl=" + Uri.EscapeDataString(returnUrl));
            Assert.Equal(returnUrl, b.Address.AbsolutePath);
            Cookie state = b.Cookies.GetCookies(new Uri(Site.Url("/")))[cookie];
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "").ToLower();
            Assert.DoesNotContain(md5, state.Value); // the cookie carries a sealed ticket, not the stored hash

            b.Login(name, password, page + "?ReturnUrl=" + Uri.EscapeDataString(Site.Url(returnUrl).Replace("127.0.0.1", "localhost")));
            Assert.Equal(Site.Url("/"), b.Address.AbsoluteUri);
        }
    }
}
