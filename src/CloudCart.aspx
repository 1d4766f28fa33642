<%@ Page Language="C#" AutoEventWireup="true" Inherits="ASP.CloudCart" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>云购物车</title></head>
<body>
<form id="form1" runat="server">
<h2>云购物车</h2>
<p><asp:Label ID="Label1" runat="server" ForeColor="Red" /></p>
<table border="1">
<tr><th>图片</th><th>商品名称</th><th>单位</th><th>市场价</th><th>本站价</th><th>单价</th><th>数量</th><th>小计</th><th>折扣</th><th>方案价</th><th>操作</th></tr>
<asp:Repeater ID="cartinfo" runat="server" OnItemDataBound="cartinfo_ItemDataBound"><ItemTemplate>
<tr><td><%# getproimg(Eval("ProID").ToString()) %></td><td><%# Eval("Proname") %><%# GetProtype(Eval("ProID").ToString()) %> <%# formatnewstype(Eval("ProID").ToString()) %><br /><%# Eval("Attribute") %>
<asp:Repeater ID="Repeater2" runat="server"><ItemTemplate><br />+ <%# Eval("Proname") %></ItemTemplate></asp:Repeater></td>
<td><%# getProUnit(Eval("ProID").ToString()) %></td><td><%# getjiage(Eval("ProClass").ToString(), "1", Eval("ProID").ToString(), Eval("Pronum").ToString()) %></td>
<td><%# getjiage(Eval("ProClass").ToString(), "2", Eval("ProID").ToString(), Eval("Pronum").ToString()) %></td><td><%# shijia(Eval("Shijia").ToString()) %></td><td><%# Eval("Pronum") %></td>
<td><%# shijia(Eval("AllMoney").ToString()) %></td><td><%# getproscheme(Eval("ID").ToString()) %></td><td><%# getprojia(Eval("ID").ToString(), Eval("Pronum").ToString()) %></td>
<td><a href="CloudCart.aspx?menu=del&amp;cid=<%# Eval("ID") %>&amp;Proclass=<%# HttpUtility.UrlEncode(hfproclass.Value) %>">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<p>共 <asp:Label ID="Allnum" runat="server" /> 个商品批次　
<asp:Label ID="Toppage" runat="server" /> <asp:Label ID="Nextpage" runat="server" /> <asp:Label ID="Downpage" runat="server" /> <asp:Label ID="Endpage" runat="server" />
第 <asp:Label ID="Nowpage" runat="server" /> 页/共 <asp:Label ID="PageSize" runat="server" /> 页，每页 <asp:Label ID="pagess" runat="server" /> 个
转到 <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" /> 页</p>
<span id="Label2" runat="server"></span>
<asp:Repeater ID="cartinfo2" runat="server"><HeaderTemplate><h3>赠品</h3><table border="1"><tr><th>图片</th><th>商品名称</th><th>本站价</th><th>换购价</th></tr></HeaderTemplate>
<ItemTemplate><tr><td><%# getproimgs(Eval("Thumbnails").ToString()) %></td><td><%# Eval("Proname") %></td><td><%# getjiage(Eval("ProClass").ToString(), "2", Eval("ID").ToString(), "1") %></td><td><%# Getprojectjia(Eval("ID").ToString()) %></td></tr></ItemTemplate>
<FooterTemplate></table></FooterTemplate></asp:Repeater>
<p>商品总金额：<asp:Label ID="alljiage" runat="server" /> 元</p>
<table><%= new EvreTix.BLL.B_OrderBaseField().GetHtmlOrder(0) %></table>
<p><asp:Button ID="Button1" runat="server" Text="提交订单" OnClick="Button1_Click" /></p>
<asp:HiddenField ID="prolists" runat="server" /><asp:HiddenField ID="project" runat="server" /><asp:HiddenField ID="jifen" runat="server" /><asp:HiddenField ID="hfproclass" runat="server" />
</form>
<form method="post">
<h3>放入购物车</h3>
<p>商品ID <input name="id" /> 数量 <input name="Pronum" value="1" /> 捆绑商品ID(以逗号分隔) <input name="prolist" /> 属性 <input name="Attribute" />
<input type="hidden" name="sus" value="<%= Server.HtmlEncode(Request.QueryString["sus"]) %>" /><input type="hidden" name="refurl" value="<%= Server.HtmlEncode(Request.QueryString["refurl"]) %>" />
<input type="submit" value="放入购物车" /></p>
</form>
</body>
</html>
