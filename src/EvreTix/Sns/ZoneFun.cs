/*
 * Fills a space template's profile tags from two lookups of the owner's account and profile.
 */
using System;
using System.Web;
using EvreTix.BLL;
using EvreTix.Model;

namespace EvreTix.Sns
{
    public static class ZoneFun
    {
        /// <summary>把空间模板中的{$Zone_...}标签换成空间主人(会员id)的资料</summary>
        public static string MessageReplace(string message, int id, Guid cid, Guid sid)
        {
            B_User buser = new B_User();
            M_UserInfo user = buser.GetUserByUserID(id);
            M_Uinfo info = buser.GetUserBaseByuserid(id);
            // Values are HTML-encoded before insertion. A null name or profile field encodes to
            // null, and Replace with null removes the tag instead of leaving it.
            return message.Replace("{$Zone_UserID/}", id.ToString())
                .Replace("{$Zone_UserName/}", HttpUtility.HtmlEncode(user.UserName))
                .Replace("{$Zone_TrueName/}", HttpUtility.HtmlEncode(info.TrueName))
                .Replace("{$Zone_Province/}", HttpUtility.HtmlEncode(info.Province))
                .Replace("{$Zone_City/}", HttpUtility.HtmlEncode(info.City));
        }
    }
}
