<%@ Page Language="C#" AutoEventWireup="true" Inherits="ColoneOrderCart" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>团购尾款订单</title></head>
<body>
<form id="form1" runat="server">
<h2>团购尾款订单</h2>
<p><asp:Label ID="Label1" runat="server" ForeColor="Red" /></p>
<div id="DivError" runat="server"><div id="DivTips" runat="server"></div></div>
<div id="DivOrder" runat="server">
<p>常用地址：<asp:DropDownList ID="dddizhi" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dddizhi_SelectedIndexChanged" /></p>
<p>收货人：<asp:TextBox ID="Receiver" runat="server" /></p>
<p>省份：<asp:DropDownList ID="DropDownList1" runat="server" /> 地址：<asp:TextBox ID="Jiedao" runat="server" Width="300" />
<asp:CheckBox ID="cbAdd" runat="server" Text="保存为常用地址" /></p>
<p>邮箱：<asp:TextBox ID="Email" runat="server" /></p>
<p>电话：<asp:TextBox ID="Phone" runat="server" /> 手机：<asp:TextBox ID="Mobile" runat="server" /> 邮编：<asp:TextBox ID="ZipCode" runat="server" /></p>
<div id="payinfo" runat="server"><p>付款方式：<asp:DropDownList ID="Payment" runat="server" /></p></div>
<p>送货方式：<asp:DropDownList ID="Delivery" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Delivery_SelectedIndexChanged1" /> 运费：<asp:Label ID="lblYunFei" runat="server" /></p>
<p>送货时间：<asp:DropDownList ID="Deliverytime" runat="server">
<asp:ListItem Value="1" Text="工作日、双休日与假日均可送货" /><asp:ListItem Value="2" Text="只双休日、假日送货" /><asp:ListItem Value="3" Text="只工作日送货" />
</asp:DropDownList></p>
<p><asp:CheckBox ID="Invoiceneeds" runat="server" Text="需要发票" /> 发票抬头：<asp:TextBox ID="Invoice" runat="server" /></p>
<asp:Literal ID="ModelHtml" runat="server" />
<p><asp:Button ID="Button1" runat="server" Text="提交订单" OnClick="Button1_Click" /></p>
<asp:HiddenField ID="hfproclass" runat="server" /><asp:HiddenField ID="projiect" runat="server" /><asp:HiddenField ID="prodectid" runat="server" />
<asp:HiddenField ID="projectjiage" runat="server" /><asp:HiddenField ID="jifen" runat="server" /><asp:HiddenField ID="Gid" runat="server" />
</div>
</form>
</body>
</html>
