<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Apply.Web.FrmApply_Apply.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>專注與審核</title>
    <script src="../Scripts/MyLibraryJs.js"></script>
</head>
<body>
<form id="form1" runat="server">
    <asp:Label ID="Label1" runat="server" Text="會簽專注與審核" CssClass="title" />
    <asp:Panel ID="pnlSearch" runat="server" CssClass="search">
        會簽編號 <asp:TextBox ID="txttsbApplyWordNum" runat="server" />
        計畫 <asp:DropDownList ID="ddltsbPlanCode" runat="server" />
        用途說明 <asp:TextBox ID="txttsbTrustSubsidyName" runat="server" />
        月份 <asp:DropDownList ID="ddltsbMarkDate" runat="server" />
        單位 <asp:DropDownList ID="ddltsbWorkUnitNo" runat="server" />
        審核 <asp:DropDownList ID="ddltsbPassFlag" runat="server">
            <asp:ListItem Value="" Text="全部" />
            <asp:ListItem Value="0" Text="未審核" />
            <asp:ListItem Value="1" Text="已審核" />
        </asp:DropDownList>
        <asp:Button ID="btnSearch" runat="server" Text="查詢" OnClick="btnSearch_Click" />
        <asp:Button ID="btnSearch2" runat="server" Text="條件查詢" OnClick="btnSearch2_Click" />
        <asp:Button ID="btnSearchClear" runat="server" Text="清除" OnClick="btnSearchClear_Click" />
    </asp:Panel>
    <input type="hidden" id="hdfMenuID" runat="server" />
    <p>
        <a href="#" onclick="MyLibraryJs.JqPluginExt.fnKendoWindowOpen('Modify.aspx?formStatus=Add'); return false;">新增會簽</a>
        <asp:Button ID="btnsetPass" runat="server" Text="審核" OnClientClick="MyLibraryJs.setPass('GridView1'); return false;" />
    </p>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound" CssClass="grid">
        <Columns>
            <asp:TemplateField HeaderText="選">
                <ItemTemplate><asp:HyperLink ID="hlkSelect" runat="server" Text="選" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="審核">
                <ItemTemplate><asp:CheckBox ID="chktsbPassFlag" runat="server" Checked='<%# Eval("tsbPassFlag") as string == "1" %>' /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="年度/預算年度">
                <ItemTemplate>
                    <asp:Label ID="lbltsbYear" runat="server" Text='<%# Eval("tsbYear") %>' />/<asp:Label ID="lbltsbBgtYear" runat="server" Text='<%# Eval("tsbBgtYear") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="會簽編號">
                <ItemTemplate>
                    <%# Eval("tsbApplyWordNum") %>
                    <asp:Label ID="lbltsbLastApplyWordNum" runat="server" Text='<%# "(" + Eval("tsbLastApplyWordNum") + ")" %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="tsbTrustSubsidyName" HeaderText="用途說明" />
            <asp:BoundField DataField="tsbMarkDate" HeaderText="日期" DataFormatString="{0:yyyy/MM/dd}" />
            <asp:TemplateField HeaderText="單位">
                <ItemTemplate><%# DepParNameFormat(Eval("tsbWorkUnitNo") as string ?? "") %></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="計畫">
                <ItemTemplate><%# PlanCodeFormat(Eval("tsbPlanCode") as string ?? "", Eval("tsbBgtYear").ToString()) %></ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="tsbMoney" HeaderText="金額" DataFormatString="{0:N0}" ItemStyle-CssClass="num" />
            <asp:TemplateField>
                <ItemTemplate>
                    <a href='<%# "Modify.aspx?formStatus=View&Keys={\"tsbYear\":" + Eval("tsbYear") + ",\"tsbApplyNo\":" + Eval("tsbApplyNo") + "}" %>' onclick="MyLibraryJs.JqPluginExt.fnKendoWindowOpen(this.href); return false;">檢視</a>
                    <a href='<%# "Modify.aspx?formStatus=Edit&Keys={\"tsbYear\":" + Eval("tsbYear") + ",\"tsbApplyNo\":" + Eval("tsbApplyNo") + "}" %>' onclick="MyLibraryJs.JqPluginExt.fnKendoWindowOpen(this.href); return false;">修改</a>
                    <a href='<%# "Modify.aspx?formStatus=View&formStatus1=Delete&Keys={\"tsbYear\":" + Eval("tsbYear") + ",\"tsbApplyNo\":" + Eval("tsbApplyNo") + "}" %>' onclick="MyLibraryJs.JqPluginExt.fnKendoWindowOpen(this.href); return false;">刪除</a>
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Panel ID="divPagination" runat="server" CssClass="pagination" />
    <script>MyLibraryJs.pager("divPagination");</script>
</form>
</body>
</html>
