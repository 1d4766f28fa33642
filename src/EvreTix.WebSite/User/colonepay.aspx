<%@ Page Language="C#" AutoEventWireup="true" Inherits="ColonePay" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>团购订金支付</title></head>
<body>
<form id="form1" runat="server">
<h2>团购订金支付</h2>
<div id="Diverror" runat="server"><div id="DivHtml" runat="server"></div></div>
<div id="Divpay" runat="server">
<p>商品名称：<asp:TextBox ID="txtShopname" runat="server" ReadOnly="true" /></p>
<p>购买数量：<asp:TextBox ID="txtNum" runat="server" ReadOnly="true" /></p>
<p>订金金额：<asp:TextBox ID="TxtvMoney" runat="server" ReadOnly="true" /> 元</p>
<p>支付平台：<asp:DropDownList ID="DDLPayPlat" runat="server" /></p>
<p><asp:Button ID="BtnSubmit" runat="server" Text="支付订金" OnClick="BtnSubmit_Click" /></p>
<asp:HiddenField ID="hfGID" runat="server" /><asp:HiddenField ID="hfMoney" runat="server" />
</div>
</form>
</body>
</html>
