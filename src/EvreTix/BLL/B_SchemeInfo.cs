/*
 * Picks the quantity tiers of a scheme that a purchase reaches.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Common;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>折扣方案的数量折扣(表ZL_SchemeInfo):买满SINum件打SIAgio折(百分数,90为九折)</summary>
    public class B_SchemeInfo
    {
        /// <summary>购买proNum件时方案中达到的折扣,数量最高的一档在前</summary>
        public DataTable SelectAgioList(string schemeId, int proNum)
        {
            // With tiers at 5 and 10 pieces, buying 7 returns only the 5-piece row, while buying
            // 12 returns the 10-piece row first, then the 5-piece row.
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_SchemeInfo WHERE SchemeID=@SchemeID AND SINum<=@SINum ORDER BY SINum DESC", new SqlParameter("@SchemeID", DataConverter.CLng(schemeId)), new SqlParameter("@SINum", proNum));
        }
    }
}
