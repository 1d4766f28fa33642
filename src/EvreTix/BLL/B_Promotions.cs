/*
 * Reads promotion schemes, including the lowest exchange price a running offer asks for a gift
 * product.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>促销方案(表ZL_Promotions)</summary>
    public class B_Promotions
    {
        public M_Promotions GetPromotionsByid(int id)
        {
            return SqlHelper.GetModel<M_Promotions>("SELECT * FROM ZL_Promotions WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        /// <summary>礼品proId的换购价:活动期内列有它的换购方案中最低的Presentmoney,没有时为-1</summary>
        public double GetPresentmoney(int proId)
        {
            // Wrapping both the list and the ID in commas matches whole entries only: ID 1 matches
            // ",1,5," but not ",11,".
            object money = SqlHelper.ExecuteScalar("SELECT MIN(Presentmoney) FROM ZL_Promotions WHERE GetPresent=1 AND ','||PromoProlist||',' LIKE '%,'||@ProID||',%' AND @Now BETWEEN Promostart AND Promoend",
                new SqlParameter("@ProID", proId), new SqlParameter("@Now", DateTime.Now));
            // MIN over no matching rows gives NULL, which becomes -1.
            return money == null || money is DBNull ? -1 : Convert.ToDouble(money);
        }
    }
}
