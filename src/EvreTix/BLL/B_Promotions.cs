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
    }
}
