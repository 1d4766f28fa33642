/*
 * Coupon lookup and redemption against ZL_Arrive. GetArriveByuaa returns a face value only while
 * State is 0, so once UpdateState sets State to 1 the same number and password give 0.
 * UpdateUseTime separately stamps the server's local time. Both updates match on ArriveNO alone,
 * not on the member.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Common;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>优惠券(表ZL_Arrive):编号ArriveNO、密码ArrivePwd、面值Amount、状态State(0未使用,1已使用)、使用时间UseTime</summary>
    public class B_Arrive
    {
        /// <summary>会员未使用的优惠券的面值,编号或密码不符时为0</summary>
        public decimal GetArriveByuaa(int userId, string arriveNo, string arrivePwd)
        {
            // A missing row gives a null scalar, which CDecimal turns into 0, the same result as a
            // wrong password.
            return DataConverter.CDecimal(SqlHelper.ExecuteScalar("SELECT Amount FROM ZL_Arrive WHERE UserID=@UserID AND ArriveNO=@ArriveNO AND ArrivePwd=@ArrivePwd AND State=0",
                new SqlParameter("@UserID", userId), new SqlParameter("@ArriveNO", arriveNo ?? ""), new SqlParameter("@ArrivePwd", arrivePwd ?? "")));
        }

        /// <summary>标记为已使用</summary>
        public bool UpdateState(string arriveNo)
        {
            return SqlHelper.ExecuteSql("UPDATE ZL_Arrive SET State=1 WHERE ArriveNO=@ArriveNO", new SqlParameter("@ArriveNO", arriveNo ?? "")) > 0;
        }

        public bool UpdateUseTime(string arriveNo)
        {
            return SqlHelper.ExecuteSql("UPDATE ZL_Arrive SET UseTime=@UseTime WHERE ArriveNO=@ArriveNO", new SqlParameter("@UseTime", DateTime.Now), new SqlParameter("@ArriveNO", arriveNo ?? "")) > 0;
        }
    }
}
