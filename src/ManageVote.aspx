<%@ Page Language="C#" AutoEventWireup="true" Inherits="book08.ManageVote" %>
<html>
<head><title>投票管理</title></head>
<body>
<form id="Form1" runat="server">
<asp:LinkButton id="lbReturn" runat="server" OnClick="lbReturn_Click">返回</asp:LinkButton>
<asp:LinkButton id="lbAddVote" runat="server" OnClick="lbAddVote_Click">添加投票</asp:LinkButton>
<asp:DataGrid id="dgVotes" runat="server" AutoGenerateColumns="False">
    <SelectedItemStyle BackColor="LightBlue" />
    <Columns>
        <asp:TemplateColumn HeaderText="问题">
            <ItemTemplate>
                <input type="hidden" id="vote_id" runat="server" value='<%# Eval("id") %>' /><%# Eval("question") %>
            </ItemTemplate>
            <EditItemTemplate>
                <input type="hidden" id="vote_id_Edit" runat="server" value='<%# Eval("id") %>' />
                <asp:TextBox id="tbQuestion" runat="server" Text='<%# Eval("question") %>' />
            </EditItemTemplate>
        </asp:TemplateColumn>
        <asp:TemplateColumn HeaderText="开始日期">
            <ItemTemplate><%# Eval("start_date", "{0:yyyy-MM-dd}") %></ItemTemplate>
            <EditItemTemplate>
                <asp:TextBox id="tbStartdate" runat="server" Text='<%# Eval("start_date", "{0:yyyy-MM-dd}") %>' />
            </EditItemTemplate>
        </asp:TemplateColumn>
        <asp:TemplateColumn HeaderText="结束日期">
            <ItemTemplate><%# Eval("end_date", "{0:yyyy-MM-dd}") %></ItemTemplate>
            <EditItemTemplate>
                <asp:TextBox id="tbEnddate" runat="server" Text='<%# Eval("end_date", "{0:yyyy-MM-dd}") %>' />
            </EditItemTemplate>
        </asp:TemplateColumn>
        <asp:TemplateColumn HeaderText="多选">
            <ItemTemplate><%# Convert.ToBoolean(Eval("type")) ? "是" : "否" %></ItemTemplate>
            <EditItemTemplate>
                <asp:CheckBox id="cbMultiEdit" runat="server" Checked='<%# Convert.ToBoolean(Eval("type")) %>' />
            </EditItemTemplate>
        </asp:TemplateColumn>
        <asp:TemplateColumn HeaderText="可用">
            <ItemTemplate><%# Convert.ToBoolean(Eval("active")) ? "是" : "否" %></ItemTemplate>
            <EditItemTemplate>
                <asp:CheckBox id="cbActiveEdit" runat="server" Checked='<%# Convert.ToBoolean(Eval("active")) %>' />
            </EditItemTemplate>
        </asp:TemplateColumn>
        <asp:EditCommandColumn EditText="编辑" UpdateText="更新" CancelText="取消" />
        <asp:ButtonColumn CommandName="EditOption" Text="选项" />
        <asp:ButtonColumn CommandName="Delete" Text="删除" />
    </Columns>
</asp:DataGrid>
<asp:Panel id="panelOption" runat="server">
    <asp:DataGrid id="dgOptions" runat="server" AutoGenerateColumns="False">
        <Columns>
            <asp:TemplateColumn HeaderText="选项">
                <ItemTemplate>
                    <input type="hidden" id="option_id" runat="server" value='<%# Eval("id") %>' /><%# Eval("content") %>
                </ItemTemplate>
                <EditItemTemplate>
                    <input type="hidden" id="option_id_Edit" runat="server" value='<%# Eval("id") %>' />
                    <asp:TextBox id="tbContentEdit" runat="server" Text='<%# Eval("content") %>' />
                </EditItemTemplate>
            </asp:TemplateColumn>
            <asp:EditCommandColumn EditText="编辑" UpdateText="更新" CancelText="取消" />
            <asp:ButtonColumn CommandName="Delete" Text="删除" />
        </Columns>
    </asp:DataGrid>
    新选项：<asp:TextBox id="tbNewOption" runat="server" />
    <asp:LinkButton id="lbAddOption" runat="server" OnClick="lbAddOption_Click">添加选项</asp:LinkButton>
</asp:Panel>
<asp:Panel id="panelAddVote" runat="server">
    问题：<asp:TextBox id="tbQuestionAdd" runat="server" /><br>
    开始日期：<asp:TextBox id="tbStartdateAdd" runat="server" /> 结束日期：<asp:TextBox id="tbEnddateAdd" runat="server" />
    (yyyy-MM-dd)<br>
    <asp:CheckBox id="cbMultiAdd" runat="server" Text="多选" />
    <asp:CheckBox id="cbActiveAdd" runat="server" Text="可用" /><br>
    <asp:LinkButton id="lbAdd" runat="server" OnClick="lbAdd_Click">添加</asp:LinkButton>
    <asp:LinkButton id="lbCancel" runat="server" OnClick="lbCancel_Click">取消</asp:LinkButton>
</asp:Panel>
</form>
</body>
</html>
