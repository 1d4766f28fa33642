<%@ Page Language="C#" AutoEventWireup="true" Inherits="ShopCar" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>我的购物车</title></head>
<body>
<form id="form1" runat="server">
<h2>我的购物车</h2>
<p><asp:Label ID="Label1" runat="server" ForeColor="Red" /><%= Label1.Text == "" ? Server.HtmlEncode(Request.QueryString["message"]) : "" %> <asp:Label ID="lblProinfo" runat="server" /></p>
<div id="Div1" runat="server">
<h3>普通商品</h3>
<table border="1">
<tr><th>图片</th><th>商品名称</th><th>卖家</th><th>单位</th><th>市场价</th><th>单价</th><th>数量</th><th>小计</th><th>方案价</th><th>换购</th><th>操作</th></tr>
<asp:Repeater ID="cartinfo" runat="server"><ItemTemplate>
<tr><td><%# getproimg(Eval("ProID").ToString()) %></td><td><%# Eval("Proname") %><%# GetProtype(Eval("ProID").ToString()) %> <%# formatnewstype(Eval("ProID").ToString()) %><br /><%# Eval("Attribute") %></td><td><%# Eval("ProSeller") %></td><td><%# Eval("Danwei") %></td>
<td><%# getjiage("1", Eval("ProID").ToString()) %></td><td><%# shijia(Eval("Shijia").ToString()) %></td><td><%# getShu(Eval("Pronum").ToString()) %></td><td><%# shijia(Eval("AllMoney").ToString()) %></td>
<td><%# getprojia(Eval("ID").ToString()) %></td><td><%# Getprojectjia(Eval("ProID").ToString()) %></td><td><a href="ShopCar.aspx?menu=del&amp;cid=<%# Eval("ID") %>&amp;ProClass=<%# HttpUtility.UrlEncode(ProClass.Value) %>">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<p>共 <asp:Label ID="Allnum" runat="server" /> 个商品批次　
<asp:Label ID="Toppage" runat="server" /> <asp:Label ID="Nextpage" runat="server" /> <asp:Label ID="Downpage" runat="server" /> <asp:Label ID="Endpage" runat="server" />
第 <asp:Label ID="Nowpage" runat="server" /> 页/共 <asp:Label ID="PageSize" runat="server" /> 页，每页 <asp:Label ID="pagess" runat="server" /> 个
转到 <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" /> 页</p>
</div>
<div id="tejia" runat="server">
<h3><asp:Label ID="Label4" runat="server" Text="特价商品" /></h3>
<table border="1">
<tr><th>图片</th><th>商品名称</th><th>卖家</th><th>单位</th><th>市场价</th><th>单价</th><th>数量</th><th>小计</th><th>操作</th></tr>
<asp:Repeater ID="cartinfo2" runat="server"><ItemTemplate>
<tr><td><%# getproimg(Eval("ProID").ToString()) %></td><td><%# Eval("Proname") %> <%# formatnewstype(Eval("ProID").ToString()) %></td><td><%# Eval("ProSeller") %></td><td><%# Eval("Danwei") %></td>
<td><%# getjiage("1", Eval("ProID").ToString()) %></td><td><%# shijia(Eval("Shijia").ToString()) %></td><td><%# Eval("Pronum") %></td><td><%# shijia(Eval("AllMoney").ToString()) %></td>
<td><a href="ShopCar.aspx?menu=del&amp;cid=<%# Eval("ID") %>&amp;ProClass=<%# HttpUtility.UrlEncode(ProClass.Value) %>">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<span id="Label3" runat="server"></span>
</div>
<div id="jifensp" runat="server">
<h3><asp:Label ID="Label6" runat="server" Text="积分商品" /></h3>
<div id="Div2" runat="server">
<table border="1">
<tr><th>图片</th><th>商品名称</th><th>卖家</th><th>积分</th><th>数量</th><th>积分小计</th><th>操作</th></tr>
<asp:Repeater ID="cartinfo3" runat="server"><ItemTemplate>
<tr><td><%# getproimg(Eval("ProID").ToString()) %></td><td><%# Eval("Proname") %> <%# formatnewstype(Eval("ProID").ToString()) %></td><td><%# Eval("ProSeller") %></td>
<td><%# getjiage("3", Eval("ProID").ToString()) %></td><td><%# Eval("Pronum") %></td><td><%# shijia(Eval("AllMoney").ToString()) %></td>
<td><a href="ShopCar.aspx?menu=del&amp;cid=<%# Eval("ID") %>&amp;ProClass=<%# HttpUtility.UrlEncode(ProClass.Value) %>">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
</div>
</div>
<div id="Div4" runat="server">
<p>商品总金额：<asp:Label ID="alljiage" runat="server" /> 元　积分商品总计：<asp:Label ID="alljifen" runat="server" /> 积分</p>
<p><asp:Label ID="yhq" runat="server" Text="优惠券编号：" /><asp:TextBox ID="yhqtext" runat="server" />
<asp:Label ID="label" runat="server" Text="密码：" /><asp:TextBox ID="yhqpwd" runat="server" TextMode="Password" /></p>
<p><asp:Button ID="Button1" runat="server" Text="余额支付" OnClick="Button1_Click" /> <asp:Button ID="Button2" runat="server" Text="去结算" OnClick="Button2_Click" /></p>
</div>
<asp:HiddenField ID="project" runat="server" /><asp:HiddenField ID="jifen" runat="server" /><asp:HiddenField ID="ProClass" runat="server" />
<input type="hidden" id="projuct" runat="server" /><input type="hidden" id="Stock" runat="server" /><input type="hidden" id="GuestName" runat="server" />
<input type="hidden" id="comedate" runat="server" /><input type="hidden" id="GuestMobile" runat="server" /><input type="hidden" id="cityname" runat="server" />
<input type="hidden" id="preID" runat="server" /><input type="hidden" id="Type" runat="server" />
</form>
</body>
</html>
