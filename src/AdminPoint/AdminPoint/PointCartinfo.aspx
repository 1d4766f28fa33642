<%@ Page Language="C#" AutoEventWireup="true" Inherits="PointCartinfo" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>积分商品结算</title>
<script>
function gift(f) { var r = f.querySelector('input[name=prodectid]:checked'); if (r && f['projiectjiage' + r.value]) f.projectjiage.value = f['projiectjiage' + r.value].value; }
</script></head>
<body>
<form id="form1" runat="server">
<h2>积分商品结算</h2>
<p><asp:Label ID="Label1" runat="server" ForeColor="Red" /></p>
<table border="1">
<tr><th>图片</th><th>编号</th><th>商品名称</th><th>单位</th><th>市场价</th><th>单价</th><th>数量</th><th>小计</th><th>应付</th><th>操作</th></tr>
<asp:Repeater ID="cartinfo" runat="server" OnItemDataBound="cartinfo_ItemDataBound"><ItemTemplate>
<tr><td><%# getproimg(Eval("ProID").ToString()) %></td><td><%# getprono(Eval("ProID").ToString()) %></td>
<td><%# Eval("Proname") %><%# GetProtype(Eval("ProID").ToString()) %> <%# formatnewstype(Eval("ProID").ToString()) %><br /><%# getproinfo(Eval("ProID").ToString()) %> <%# Eval("Attribute") %>
<asp:Repeater ID="Repeater2" runat="server"><HeaderTemplate><br />捆绑：</HeaderTemplate><ItemTemplate><%# Eval("Proname") %> </ItemTemplate></asp:Repeater></td>
<td><%# Eval("Danwei") %></td><td><%# getjiage(Eval("ProClass").ToString(), "1", Eval("ProID").ToString()) %></td><td><%# shijia(Eval("Shijia").ToString()) %></td>
<td><%# Eval("Pronum") %></td><td><%# shijia(Eval("AllMoney").ToString()) %></td><td><%# getprojia(Eval("ID").ToString()) %></td>
<td><a href="PointCartinfo.aspx?menu=del&amp;cid=<%# Eval("ID") %>&amp;Proclass=<%# HttpUtility.UrlEncode(hfproclass.Value) %>">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<p>共 <asp:Label ID="Allnum" runat="server" /> 个商品批次　
<asp:Label ID="Toppage" runat="server" /> <asp:Label ID="Nextpage" runat="server" /> <asp:Label ID="Downpage" runat="server" /> <asp:Label ID="Endpage" runat="server" />
第 <asp:Label ID="Nowpage" runat="server" /> 页/共 <asp:Label ID="PageSize" runat="server" /> 页，每页 <asp:Label ID="pagess" runat="server" /> 个
转到 <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" /> 页</p>
<p>商品总计：<asp:Label ID="alljiage" runat="server" /> 积分（应付 <asp:Label ID="alljiage2" runat="server" /> 积分）</p>
<div id="Label2" runat="server"></div>
<asp:Repeater ID="Repeater1" runat="server"><HeaderTemplate><p>选择礼品：</HeaderTemplate><ItemTemplate>
<label><input type="radio" name="prodectid" value="<%# Eval("ID") %>" /><%# Eval("Proname") %></label> <%# Getprojectjia(Eval("ID").ToString()) %>/<%# getProUnit(Eval("ID").ToString()) %>　</ItemTemplate><FooterTemplate></p></FooterTemplate></asp:Repeater>
<input type="hidden" name="projectjiage" />
<h3>收货信息</h3>
<p>收货人：<asp:Literal ID="txtHuoName" runat="server" />　地址：<asp:Literal ID="txtJiedao" runat="server" />　邮编：<asp:Literal ID="txtZipCode" runat="server" /><br />
电话：<asp:Literal ID="txtPhone" runat="server" />　手机：<asp:Literal ID="txtMobile" runat="server" />　Email：<asp:Literal ID="txtEmail" runat="server" /></p>
<asp:HiddenField ID="Receiver" runat="server" /><asp:HiddenField ID="Jiedao" runat="server" /><asp:HiddenField ID="ZipCode" runat="server" />
<asp:HiddenField ID="Phone" runat="server" /><asp:HiddenField ID="Mobile" runat="server" /><asp:HiddenField ID="Email" runat="server" />
<h3>送货方式</h3>
<p><asp:Repeater ID="Repeater2" runat="server"><ItemTemplate><label><input type="radio" name="DeliverID" value="<%# Eval("id") %>" /><%# Eval("deliname") %>（运费<%# Eval("delitype", "{0:0.00}") %>元）</label> </ItemTemplate></asp:Repeater></p>
<h3>支付方式</h3>
<p><asp:Repeater ID="Repeater3" runat="server"><ItemTemplate><label><input type="radio" name="PayPlatID" value="<%# Eval("PayPlatID") %>" /><%# Eval("PayPlatName") %></label> </ItemTemplate></asp:Repeater></p>
<p>缺货时：<label><input type="radio" name="qh" value="0" checked="checked" />等待所有商品到齐再发货</label> <label><input type="radio" name="qh" value="1" />先发有货的商品</label></p>
<h3>发票</h3>
<p><label><input type="checkbox" id="cbInv" runat="server" />需要发票</label> 类型：<asp:DropDownList ID="InvType" runat="server" />
抬头：<asp:TextBox ID="txtInvinfo" runat="server" /> 内容：<asp:TextBox ID="ddInv" runat="server" /></p>
<asp:Literal ID="ModelHtml" runat="server" />
<p>订单留言：<asp:TextBox ID="txtremark" runat="server" TextMode="MultiLine" /></p>
<p>您的经验值：<asp:Literal ID="liUserExp" runat="server" /></p>
<p><asp:Button ID="Button1" runat="server" Text="提交订单" OnClick="Button1_Click" OnClientClick="gift(this.form)" /></p>
<asp:HiddenField ID="prolists" runat="server" /><asp:HiddenField ID="project" runat="server" /><asp:HiddenField ID="jifen" runat="server" /><asp:HiddenField ID="hfproclass" runat="server" />
</form>
</body>
</html>
