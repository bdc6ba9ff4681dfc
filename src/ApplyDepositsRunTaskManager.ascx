<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ApplyDepositsRunTaskManager.ascx.cs" Inherits="Welririx.Billing.ApplyDepositsRunTaskManager" %>
<w:GroupArea ID="gaApplyDepositsRun" runat="server" Text="Apply Deposits Run">
    <p>Apply Deposits To <w:DropDownBox ID="ddApplyDepositsTo" runat="server" Items="Bill,Account" DataMember="ApplyDepositsRun.ApplicationTarget" /></p>
    <p>Bill Type <w:EditBox ID="ebBillType" runat="server" DataMember="ApplyDepositsRun.BillType.BillType" LookupHandler="OnClickBillTypePopup" /></p>
    <p>Group <w:EditBox ID="ebGroup" runat="server" DataMember="ApplyDepositsRun.AccountGroup.Code" /></p>
    <p>Area <w:EditBox ID="ebAccountArea" runat="server" DataMember="ApplyDepositsRun.AccountArea.Code" /></p>
    <p>Sub Group <w:EditBox ID="ebSubGroup" runat="server" DataMember="ApplyDepositsRun.AccountSubGroup.Code" /></p>
    <p>Class <w:EditBox ID="ebAccountClass" runat="server" DataMember="ApplyDepositsRun.AccountClass.Code" /></p>
    <p>Billing Cycle <w:EditBox ID="ebBillingCycle" runat="server" DataMember="ApplyDepositsRun.BillingCycle.Code" /></p>
</w:GroupArea>
