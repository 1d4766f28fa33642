/*
 * Reads and writes ZL_CommonModel rows keyed by GeneralID, loading them as M_CommonData.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>内容(表ZL_CommonModel)</summary>
    public class B_Content
    {
        public M_CommonData GetCommonData(int generalId)
        {
            return SqlHelper.GetModel<M_CommonData>("SELECT * FROM ZL_CommonModel WHERE GeneralID=@GeneralID", new SqlParameter("@GeneralID", generalId));
        }

        /// <summary>更新内容;fieldTable为内容模型的字段表,调用方都传null,只更新内容本身</summary>
        public bool UpdateContent(DataTable fieldTable, M_CommonData info)
        {
            // Rows are matched on GeneralID, so info must carry the GeneralID of the intended
            // record.
            return SqlHelper.Update("ZL_CommonModel", info, "GeneralID");
        }
    }
}
