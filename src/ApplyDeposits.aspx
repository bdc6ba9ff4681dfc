<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ApplyDeposits.aspx.cs" Inherits="Welririx.Billing.ApplyDeposits" %>
<!DOCTYPE html>
<html>
<head><title>Apply Deposit</title></head>
<body>
    <form id="form1" runat="server">
        <w:GroupArea ID="gaDeposits" runat="server" Text="Apply Deposit">
            <p>Account Number <w:EditBox ID="ebAccountNumber" runat="server" ReadOnly="true" /></p>
            <p><w:Label ID="lblApplySelectedDeposits" runat="server" Text="Apply Selected Deposits" /></p>
            <w:Grid ID="gdDeposits" runat="server" SelectHandler="OnSelectGridRows" ClearHandler="OnClearGrid">
                <w:GridColumn ID="gcDeposit" runat="server" InternalColumnID="gcDepositLineItem" HeaderText="Deposit" />
                <w:GridColumn ID="gcAmount" runat="server" InternalColumnID="gcAmount" HeaderText="Amount" />
                <w:GridColumn ID="gcBillingFamily" runat="server" InternalColumnID="gcBillingFamily" HeaderText="Billing Family" />
            </w:Grid>
            <p><w:Label ID="lblDepositAmount" runat="server" Text="Deposit Amount" /> <w:EditBox ID="ebDepositAmount" runat="server" ReadOnly="true" /></p>
        </w:GroupArea>
        <w:NavigationBar ID="nbApplyDeposits" runat="server">
            <w:Button ID="btnSave" runat="server" Text="Save" Handler="OnClickSave" />
            <w:Button ID="btnSpacer" runat="server" Visible="false" />
            <w:Button ID="btnClose" runat="server" Text="Close" CloseView="true" />
        </w:NavigationBar>
    </form>
</body>
</html>
