<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Modify.aspx.cs" Inherits="Apply.Web.FrmApply_Apply.Modify" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>會簽資料</title>
    <script src="../Scripts/MyLibraryJs.js"></script>
</head>
<body>
<form id="form1" runat="server">
    <h3><asp:Label ID="lbltitle" runat="server" Text="會簽資料新增作業" /></h3>
    <asp:FormView ID="FormView1" runat="server" DefaultMode="Edit" OnDataBound="FormView1_DataBound">
        <EditItemTemplate>
            編號 <asp:TextBox ID="txttsbApplyNo" runat="server" Text='<%# Eval("tsbApplyNo") %>' />
            會簽編號 <asp:TextBox ID="txttsbApplyWordNum" runat="server" Text='<%# Eval("tsbApplyWordNum") %>' />
            先行申請文號 <asp:TextBox ID="txttsbLastApplyWordNum" runat="server" Text='<%# Eval("tsbLastApplyWordNum") %>' />
            日期 <asp:TextBox ID="txttsbMarkDate" runat="server" Text='<%# Eval("tsbMarkDate", "{0:yyyy/MM/dd}") %>' /><br />
            金額 <asp:TextBox ID="txttsbMoney" runat="server" Text='<%# Eval("tsbMoney", "{0:N0}") %>' />
            單位 <asp:DropDownList ID="ddltsbWorkUnitNo" runat="server" />
            承辦人 <asp:TextBox ID="txttsbWorkUserNo" runat="server" Text='<%# Eval("tsbWorkUserNo") %>' /><br />
            用途說明 <asp:TextBox ID="txttsbTrustSubsidyName" runat="server" Text='<%# Eval("tsbTrustSubsidyName") %>' Columns="60" />
        </EditItemTemplate>
    </asp:FormView>
    <hr />
    <div id="div_Edit" runat="server">
        計畫 <asp:DropDownList ID="ddltsbPlanCode" runat="server" />
        科目 <asp:DropDownList ID="ddlcodAccKindName" runat="server" />
        預算來源 <asp:DropDownList ID="ddlcodBgtOrigin" runat="server" />
        預算單位 <asp:DropDownList ID="ddlcodDepartName" runat="server" />
        業務 <asp:DropDownList ID="ddlcodBiz" runat="server" /><br />
        用途別 <asp:DropDownList ID="ddloulOutlayCode" runat="server" />
        本年度金額 <asp:TextBox ID="txtEtsbMoney" runat="server" />
        金額(二) <asp:TextBox ID="txtEtsbMoney1" runat="server" />
        立委 <asp:TextBox ID="txtEtsbBgtDepCode" runat="server" />
        序號 <asp:TextBox ID="txtEtsbApplySeq" runat="server" Columns="3" /><br />
        <asp:Button ID="btnAddApplyDtl" runat="server" Text="新增明細" OnClick="btnAddApplyDtl_Click" />
        <asp:Button ID="btnModifyApplyDtl" runat="server" Text="修改明細" OnClick="btnModifyApplyDtl_Click" />
        <asp:Button ID="btnDeleteApplyDtl" runat="server" Text="移除明細" OnClick="btnDeleteApplyDtl_Click" />
    </div>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField HeaderText="序號">
                <ItemTemplate><a href="#" data-line='<%# HttpUtility.HtmlAttributeEncode(Newtonsoft.Json.JsonConvert.SerializeObject(Container.DataItem)) %>' onclick="return MyLibraryJs.pickLine(this)"><%# Eval("tsbApplySeq") %></a></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="計畫"><ItemTemplate><%# CodeFormat(Eval("tsbPlanCode") as string ?? "", "ddltsbPlanCode") %></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="科目"><ItemTemplate><%# CodeFormat(Eval("tsbAccKind") as string ?? "", "ddlcodAccKindName") %></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="預算來源"><ItemTemplate><%# CodeFormat(Eval("tsbBgtSourceCode") as string ?? "", "ddlcodBgtOrigin") %></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="預算單位"><ItemTemplate><%# CodeFormat(Eval("tsbBgtDepCode") as string ?? "", "ddlcodDepartName") %></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="業務"><ItemTemplate><%# CodeFormat(Eval("tsbBizCode") as string ?? "", "ddlcodBiz") %></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="用途別"><ItemTemplate><%# OutlayFormat(Eval("tsbOutlayCode") as string ?? "") %></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="tsbMoney" HeaderText="本年度金額" DataFormatString="{0:N0}" />
            <asp:BoundField DataField="tsbMoney1" HeaderText="金額(二)" DataFormatString="{0:N0}" />
            <asp:BoundField DataField="tsbMemOfLegislative" HeaderText="立委" />
        </Columns>
    </asp:GridView>
    <asp:Panel ID="divPagination" runat="server" />
    <asp:Panel ID="Panel1" runat="server">
        <asp:Button ID="btnSave" runat="server" Text="存檔" OnClick="btnSave_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="刪除" OnClick="btnDel_Click" />
        <asp:Button ID="btnClose" runat="server" Text="關閉" OnClientClick="parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose(); return false;" />
        <asp:Button ID="btnWindow" runat="server" Text="視窗" Visible="false" />
    </asp:Panel>
    <script>MyLibraryJs.loadOutlay('<%= ddloulOutlayCode.ClientID %>', <%= default_Year %>);</script>
</form>
</body>
</html>
