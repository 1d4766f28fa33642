/*
 * Loads one space style by ID through SqlHelper.GetModel; the ID column has no matching property
 * and is ignored.
 */
using System;
using System.Data.SqlClient;
using EvreTix.SQLDAL;

namespace EvreTix.Sns
{
    public class BlogStyleTableBLL
    {
        /// <summary>空间风格,没有时为空实体(StyleState为0)</summary>
        public BlogStyleTable GetBlogStyleByID(int styleId)
        {
            return SqlHelper.GetModel<BlogStyleTable>("SELECT * FROM ZL_Sns_BlogStyleTable WHERE ID=@ID", new SqlParameter("@ID", styleId));
        }
    }
}
