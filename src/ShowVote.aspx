<%@ Page Language="C#" AutoEventWireup="true" Inherits="book08.ShowVote" %>
<html>
<head><title>网上投票</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="lblQuestion" runat="server" /></h3>
<asp:Panel id="panelMain" runat="server">
    <asp:Panel id="panelSingle" runat="server"><asp:RadioButtonList id="rblOptions" runat="server" /></asp:Panel>
    <asp:Panel id="panelMulti" runat="server"><asp:CheckBoxList id="cblOptions" runat="server" /></asp:Panel>
    <asp:LinkButton id="lbVote" runat="server" OnClick="lbVote_Click">投票</asp:LinkButton>
    <asp:LinkButton id="lbView" runat="server">查看结果</asp:LinkButton>
</asp:Panel>
<asp:Panel id="panelNoVote" runat="server">目前没有进行中的投票。</asp:Panel>
<asp:Panel id="panelInfo" runat="server">
    开始日期：<asp:Label id="lblStartdate" runat="server" /><br>
    结束日期：<asp:Label id="lblEnddate" runat="server" /><br>
    投票总数：<asp:Label id="lblTotalCount" runat="server" />
</asp:Panel>
<h4>其他投票</h4>
<asp:DataGrid id="dgOtherVotes" runat="server" AutoGenerateColumns="False" ShowHeader="False">
    <Columns>
        <asp:HyperLinkColumn DataTextField="question" DataNavigateUrlField="id"
            DataNavigateUrlFormatString="ShowVote.aspx?id={0}" />
    </Columns>
</asp:DataGrid>
<p><a href="ManageVote.aspx">管理投票</a></p>
</form>
</body>
</html>
