<%@ Page Language="C#" AutoEventWireup="true" Inherits="book08.ShowResult" %>
<html>
<head><title>投票结果</title></head>
<body>
<form id="Form1" runat="server">
<asp:DataGrid id="dgOptions" runat="server" AutoGenerateColumns="False">
    <Columns>
        <asp:BoundColumn DataField="content" HeaderText="选项" />
        <asp:BoundColumn DataField="count" HeaderText="票数" />
        <asp:TemplateColumn HeaderText="比例">
            <ItemTemplate><img src="Image.aspx?per=<%# Eval("per") %>" alt=""> <%# Eval("per") %>%</ItemTemplate>
        </asp:TemplateColumn>
    </Columns>
</asp:DataGrid>
</form>
</body>
</html>
