<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>管理员登录</title></head>
<body>
<form id="form1" runat="server">
<h2>管理员登录</h2>
<p>管理员：<asp:TextBox ID="TxtUserName" runat="server" /></p>
<p>密　码：<asp:TextBox ID="TxtPassword" runat="server" TextMode="Password" /></p>
<p><asp:Button ID="BtnLogin" runat="server" Text="登录" OnClick="BtnLogin_Click" /> <asp:Label ID="LblMessage" runat="server" ForeColor="Red" /></p>
</form>
</body>
</html>
