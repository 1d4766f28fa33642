<%@ Page Language="C#" AutoEventWireup="true" Inherits="MySubscription" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>我的订阅</title></head>
<body>
<form id="form1" runat="server">
<h2>我的订阅</h2>
<p><asp:Label ID="LblUserName" runat="server" />，欢迎来到<asp:Label ID="LblSiteName" runat="server" /></p>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="Id" EmptyDataText="暂无订阅"
    OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowDeleting="GridView1_RowDeleting" OnRowCancelingEdit="GridView1_RowCancelingEdit">
    <Columns>
        <asp:TemplateField HeaderText="订阅内容">
            <ItemTemplate><%# GetReference(Eval("Reference_ID")) %><asp:Label ID="lblReference_ID" runat="server" Text='<%# Eval("Reference_ID") %>' Visible="false" /></ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="订阅期限">
            <ItemTemplate><%# Eval("Period") %></ItemTemplate>
            <EditItemTemplate><asp:TextBox ID="txtPeriod" runat="server" Text='<%# Eval("Period") %>' /></EditItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="开始日期">
            <ItemTemplate><%# Eval("Start_Date", "{0:yyyy-MM-dd}") %></ItemTemplate>
            <EditItemTemplate><asp:TextBox ID="txtStart_Date" runat="server" Text='<%# Eval("Start_Date", "{0:yyyy-MM-dd}") %>' /></EditItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="电话">
            <ItemTemplate><%# Eval("Tel") %></ItemTemplate>
            <EditItemTemplate><asp:TextBox ID="txtTel" runat="server" Text='<%# Eval("Tel") %>' /></EditItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="邮箱">
            <ItemTemplate><%# Eval("Email") %></ItemTemplate>
            <EditItemTemplate><asp:TextBox ID="txtEmail" runat="server" Text='<%# Eval("Email") %>' /></EditItemTemplate>
        </asp:TemplateField>
        <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" DeleteText="删除" />
    </Columns>
</asp:GridView>
<p><asp:Button ID="Button1" runat="server" Text="付款订阅" OnClick="Button1_Click" /> <asp:Button ID="Button2" runat="server" Text="关注" OnClick="Button2_Click" /></p>
</form>
</body>
</html>
