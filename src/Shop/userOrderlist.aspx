<%@ Page Language="C#" AutoEventWireup="true" Inherits="WebShop_UserOrderlist" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>填写订单信息</title></head>
<body>
<form id="form1" runat="server">
<h2>填写订单信息</h2>
<ul>
<li>收货地址：<asp:DropDownList ID="dddizhi" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dddizhi_SelectedIndexChanged" />
<a href="#" onclick="document.getElementById('otherUserLi').style.display='';return false;">读取其他会员的资料</a> <span id="Remind" runat="server"></span></li>
<li id="otherUserLi" runat="server" style="display:none">会员名：<asp:TextBox ID="otherUser" runat="server" /> <asp:Button ID="otherUserButton" runat="server" Text="读取" OnClick="otherUserButton_Click" /></li>
<li>收货人：<asp:TextBox ID="Receiver" runat="server" /></li>
<li>所在地区：<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
<asp:DropDownList ID="DropDownList2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList2_SelectedIndexChanged" />
<asp:DropDownList ID="DropDownList3" runat="server" /></li>
<li>街道地址：<asp:TextBox ID="Jiedao" runat="server" /></li>
<li>邮政编码：<asp:TextBox ID="ZipCode" runat="server" /></li>
<li>联系电话：<asp:TextBox ID="Phone" runat="server" /></li>
<li>手机：<asp:TextBox ID="Mobile" runat="server" /></li>
<li>Email：<asp:TextBox ID="Email" runat="server" /></li>
<li>送货方式：<asp:DropDownList ID="Delivery" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Delivery_SelectedIndexChanged1" /> 运费：<asp:Label ID="lblYunFei" runat="server" /></li>
<li>送货时间：<asp:DropDownList ID="Deliverytime" runat="server">
<asp:ListItem Value="1">工作日、双休日与节假日均可送货</asp:ListItem>
<asp:ListItem Value="2">只工作日送货</asp:ListItem>
<asp:ListItem Value="3">只双休日、节假日送货</asp:ListItem>
</asp:DropDownList></li>
<li><asp:CheckBox ID="Invoiceneeds" runat="server" Text="需要发票" /> 发票抬头：<asp:TextBox ID="Invoice" runat="server" /></li>
</ul>
<asp:Literal ID="ModelHtml" runat="server" />
<p><asp:CheckBox ID="cbAdd" runat="server" Text="保存为常用收货地址" /></p>
<p><asp:Button ID="Button1" runat="server" Text="提交订单" OnClick="Button1_Click" /> <asp:Label ID="Label1" runat="server" ForeColor="Red" /></p>
<asp:HiddenField ID="XfMoney" runat="server" /><asp:HiddenField ID="AllMoney" runat="server" /><asp:HiddenField ID="Mbool" runat="server" />
<asp:HiddenField ID="prodectid" runat="server" /><asp:HiddenField ID="projectjiage" runat="server" /><asp:HiddenField ID="projiect" runat="server" />
<asp:HiddenField ID="jifen" runat="server" /><asp:HiddenField ID="hfproclass" runat="server" />
</form>
</body>
</html>
