/*
 * Loads one download server from ZL_DownServer, matching the id argument against ServerID.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>下载服务器(表ZL_DownServer)</summary>
    public class B_DownServer
    {
        public M_DownServer GetDownServerByid(int id)
        {
            return SqlHelper.GetModel<M_DownServer>("SELECT * FROM ZL_DownServer WHERE ServerID=@ServerID", new SqlParameter("@ServerID", id));
        }
    }
}
