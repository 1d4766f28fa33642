/*
 * Exercises the ShopAuction page end to end through Browser and Site. Each test inserts its own
 * auction product, sets the member's points, posts a bid, and then checks the page's reply, the
 * member's points and the ZL_ShopCompete rows. All tests share one site and database through the
 * Site collection, so every assertion is limited to the product ID that test created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace EvreTix.Tests
{
    [Collection("Site")]
    public class AuctionTests
    {
        const string Page = "/Shop/Activity/ShopAuction.aspx?ID=";

        /// <summary>The site creates its database on first use; a Site.Query before that would make an empty file.</summary>
        public AuctionTests() { new Browser().Login("member", "wrong"); }

        /// <summary>A new auction product (GuessType 3); its settings as the page reads them from GuessXML.</summary>
        static int Auction(string pattern, string startPrice = "0", string cometype = "1", string comeNumber = "0", string number = "", string start = "2020-01-01", string end = "2099-12-31", string thumb = "")
        {
            string xml = "<GuessXML><StartBiddingDate>" + start + "</StartBiddingDate><EndBiddingDate>" + end + "</EndBiddingDate><GuessPattern>" + pattern
                + "</GuessPattern><Cometype>" + cometype + "</Cometype><ComeNumber>" + comeNumber + "</ComeNumber><Margin>0</Margin><StartPrice>" + startPrice
                + "</StartPrice><Number>" + number + "</Number><Comet></Comet></GuessXML>";
            // The settings are written as XML text in the order the page reads them;
            // last_insert_rowid returns the new product's ID in the same call.
            return Convert.ToInt32(Site.Scalar("INSERT INTO ZL_Commodities (Proname, Thumbnails, GuessType, GuessXML) VALUES ('拍品', '" + thumb + "', 3, '" + xml + "'); SELECT last_insert_rowid()"));
        }

        static long Points() { return (long)Site.Scalar("SELECT UserPoint FROM ZL_User WHERE UserName='member'"); }

        static Browser Member(int points)
        {
            // Points are set before logging in, so each test starts from a known balance.
            Site.Query("UPDATE ZL_User SET UserPoint=" + points + " WHERE UserName='member'");
            Browser b = new Browser();
            b.Login("member", "member123", "/User/Login.aspx?ReturnUrl=" + Uri.EscapeDataString("/User/CallCounter.aspx"));
            return b;
        }

        static string Bid(Browser b, int id, string money)
        {
            // The page is loaded first so that the postback is made from it.
            b.Get(Page + id);
            Dictionary<string, string> form = new Dictionary<string, string> { { "Button1", "出价" } };
            // A null money leaves txtMoney out of the form, because the next-step pattern posts no
            // price.
            if (money != null)
                form["txtMoney"] = money;
            return b.Postback(form);
        }

        static long Bids(int id) { return (long)Site.Scalar("SELECT COUNT(*) FROM ZL_ShopCompete WHERE ProID=" + id); }

        [Fact]
        public void RunningAuctionShowsProductPictureStartPriceAndPolls()
        {
            int id = Auction("2", "12.5", thumb: "/UploadFiles/Shop/Camera.JPG");
            string html = new Browser().Get(Page + id);
            Assert.Contains("<span id=\"lblProName\">拍品</span>", html);
            // The picture path appears lowercased in the img tag.
            Assert.Contains("<img src=/uploadfiles/shop/camera.jpg width=180 height=170>", html);
            Assert.Contains("<span id=\"lblProState\">12.5</span>", html);
            Assert.Contains("'timer_main.aspx?type=Countdown&ID=" + id + "'", html);
            Assert.Contains("name=\"txtMoney\"", html);
            // While the auction runs, bidding is turned off by script on click, not by a disabled
            // attribute.
            Assert.Contains("document.getElementById(\"Button1\").disabled=true;", html);
            Assert.DoesNotMatch("<input[^>]*name=\"Button1\"[^>]*disabled", html);
        }

        [Theory]
        [InlineData("2098-01-01", "2099-12-31", "该商品的竞拍活动未开始")]
        [InlineData("2020-01-01", "2020-12-31", "该商品的竞拍时间已经结束")]
        public void AuctionNotRunningSaysSoAndDisablesBidding(string start, string end, string message)
        {
            // A start date in the future and an end date in the past give the two closed states.
            string html = new Browser().Get(Page + Auction("2", start: start, end: end));
            Assert.Contains(message, html);
            Assert.Matches("<input[^>]*name=\"Button1\"[^>]*disabled", html);
            Assert.Matches("<input[^>]*name=\"txtMoney\"[^>]*disabled", html);
            Assert.DoesNotContain("timer_main", html);
        }

        [Fact]
        public void BidOfYourPriceCostsTwoPointsAndRecordsThePrice()
        {
            int id = Auction("2", "100");
            // Pattern 2 with 5 points: one bid leaves 3, so a price of the member's own costs two
            // points.
            string html = Bid(Member(5), id, "150.5");
            Assert.Contains("showmsg('你已经成功提交了价格！','ShopAuction.aspx?id=" + id + "')", html);
            Assert.Equal(3, Points());
            var row = Site.Query("SELECT * FROM ZL_ShopCompete WHERE ProID=" + id).Rows;
            Assert.Single(row);
            Assert.Equal(150.5, (double)row[0]["PMoney"]);
            Assert.Equal(1L, row[0]["UserID"]);
            Assert.Equal(3L, row[0]["ShopType"]);
        }

        [Fact]
        public void BidOfTheNextStepCostsOnePointAndRecordsHighestBidPlusTenCents()
        {
            int id = Auction("1");
            Browser b = Member(5);
            // Pattern 1 with no bids records 0.1. After another user's 2.0 is inserted, the
            // member's next bid is 2.1, and the two bids take 5 points down to 3.
            Bid(b, id, null);
            Assert.Equal(0.1, (double)Site.Scalar("SELECT MAX(PMoney) FROM ZL_ShopCompete WHERE ProID=" + id), 6);
            Site.Query("INSERT INTO ZL_ShopCompete (ProID, UserID, ShopType, ShopNum, PMoney) VALUES (" + id + ", 99, 3, 1, 2.0)");
            string html = Bid(b, id, null);
            Assert.Contains("showmsg('你已经成功提交了价格！'", html);
            Assert.Equal(2.1, (double)Site.Scalar("SELECT PMoney FROM ZL_ShopCompete WHERE ProID=" + id + " AND UserID=1 ORDER BY ID DESC"), 6);
            Assert.Equal(3, Points());
        }

        [Theory]
        [InlineData("1", 0, null)]
        [InlineData("2", 1, "10")]
        public void TooFewPointsRecordsNothing(string pattern, int points, string money)
        {
            // Pattern 1 is refused at 0 points and pattern 2 at 1 point, one short of each cost;
            // the balance is left as it was.
            int id = Auction(pattern);
            string html = Bid(Member(points), id, money);
            Assert.Contains("showmsg('对不起！你的积分不够支付这次竞拍！','ShopAuction.aspx?ID=" + id + "')", html);
            Assert.Equal(0, Bids(id));
            Assert.Equal(points, Points());
        }

        [Fact]
        public void GuestBidIsSentToLogin()
        {
            int id = Auction("2");
            Browser b = new Browser();
            Bid(b, id, "10");
            // A guest's postback ends on the member login page and records no bid.
            Assert.Equal("/User/Login.aspx", b.Address.AbsolutePath);
            Assert.Equal(0, Bids(id));
        }

        [Theory]
        [InlineData("2", "99.99")]
        [InlineData("1", null)]
        public void PriceUnderTheStartPriceIsAnsweredAndCostsNothing(string pattern, string money)
        {
            // With a start price of 100, both a typed 99.99 and pattern 1's first step of 0.1 fall
            // below it.
            int id = Auction(pattern, "100");
            string html = Bid(Member(5), id, money);
            Assert.Contains("showmsg('你的价格低于起始价格！请重新输入！','ShopAuction.aspx?id=" + id + "')", html);
            Assert.Equal(5, Points());
            Assert.Equal(0, Bids(id));
        }

        [Theory]
        [InlineData("2", "2")]
        [InlineData("3", "300")]
        public void MarkerIsWrittenOnceWhenTheCountOrSumIsReached(string cometype, string comeNumber)
        {
            // A unique Number keeps this marker file apart from those of other runs.
            string number = "test" + Guid.NewGuid().ToString("N");
            string marker = Path.Combine(Site.Root, "src", "Config", number + ".config");
            int id = Auction("2", "100", cometype, comeNumber, number);
            // 10 points cover three pattern-2 bids at two points each.
            Browser b = Member(10);
            try
            {
                // For a count of 2, the second bid reaches it. For a sum of 300, the bids add up
                // to 200 and then 400, so again only the second crosses it, and the third leaves
                // the file unchanged.
                Bid(b, id, "200");
                Assert.False(File.Exists(marker));
                Bid(b, id, "200");
                Assert.Equal("<Comet><UpdateTime /></Comet>", File.ReadAllText(marker));
                Bid(b, id, "200");
                Assert.Equal("<Comet><UpdateTime /></Comet>", File.ReadAllText(marker));
            }
            finally
            {
                // The marker sits under src/Config, so it is removed even when an assertion fails.
                File.Delete(marker);
            }
        }
    }
}
