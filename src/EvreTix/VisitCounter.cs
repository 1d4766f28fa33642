/*
 * Logs one row per call from the current web request's client address and referrer, stamped with
 * server local time.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using EvreTix.SQLDAL;

/// <summary>访问计数:每次访问在ZL_VisitCounter记一行(来访IP、所访页面即Referer、时间)</summary>
public static class VisitCounter
{
    public static void AddVisitCounter()
    {
        HttpRequest request = HttpContext.Current.Request;
        // A missing address or referrer is saved as an empty string, not NULL.
        SqlHelper.ExecuteSql("INSERT INTO ZL_VisitCounter (VisitIP, Referer, VisitTime) VALUES (@VisitIP, @Referer, @VisitTime)",
            new SqlParameter("@VisitIP", request.UserHostAddress ?? ""),
            new SqlParameter("@Referer", request.UrlReferrer == null ? "" : request.UrlReferrer.ToString()),
            new SqlParameter("@VisitTime", DateTime.Now));
    }
}
