<%@ Page Language="C#" AutoEventWireup="true" Inherits="ShopAuction" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>商品竞拍</title>
<script type="text/javascript">
// 异步请求:post(地址, 内容, 回调),请求成功时回调并传入XMLHttpRequest
function AJAXRequest() {
    this.post = function (url, content, callback) {
        var xhr = new XMLHttpRequest();
        xhr.open("POST", url, true);
        xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        xhr.onreadystatechange = function () {
            if (xhr.readyState == 4 && xhr.status == 200) callback(xhr);
        };
        xhr.send(content);
    };
}
// 转到url并在页面上显示提示(页面读参数message)
function showmsg(msg, url) {
    location.href = url + (url.indexOf("?") < 0 ? "?" : "&") + "message=" + encodeURIComponent(msg);
}
// 0到n-1的随机整数
function rand(n) { return Math.floor(Math.random() * n); }
</script>
</head>
<body>
<form id="form1" runat="server">
<h2>商品竞拍</h2>
<p><asp:Label ID="Label1" runat="server" ForeColor="Red" /></p>
<asp:Label ID="lblimg" runat="server" />
<ul>
<li>商品名称：<asp:Label ID="lblProName" runat="server" /></li>
<li>起拍价：<asp:Label ID="lblProState" runat="server" /> 元</li>
<li>剩余时间：<span id="lblTimer"></span></li>
<li>出价次数：<span id="lblnum"></span></li>
<li id="liMoney" runat="server">你的出价：<asp:TextBox ID="txtMoney" runat="server" /> 元
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtMoney" ErrorMessage="请输入你的出价" Display="Dynamic" />
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtMoney" Operator="DataTypeCheck" Type="Double" ErrorMessage="价格须为数字" Display="Dynamic" /></li>
<li id="linum" runat="server">以你填写的价格出价，价格不能低于起拍价</li>
</ul>
<asp:Button ID="Button1" runat="server" Text="出价" OnClick="Button1_Click" />
</form>
</body>
</html>
