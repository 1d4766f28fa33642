/*
 * Inherits the whole login flow from User_Login and replaces only the credential check, which goes
 * to B_Admin.
 */
using System;
using EvreTix.BLL;

/// <summary>管理员登录:与会员登录页相同,核对管理员表</summary>
public partial class Admin_Login : User_Login
{
    protected override bool Login(string userName, string password)
    {
        return new B_Admin().Login(userName, password);
    }
}
