/*
 * Finds discount schemes by ObjectID. The string id goes through CLng, so text that is not a
 * number searches for ObjectID 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Common;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>折扣方案(表ZL_Scheme),ObjectID为方案适用的商品ID或模型ID</summary>
    public class B_Scheme
    {
        /// <summary>适用于该商品ID或模型ID的方案</summary>
        public DataTable GetID(string id)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_Scheme WHERE ObjectID=@ObjectID", new SqlParameter("@ObjectID", DataConverter.CLng(id)));
        }
    }
}
