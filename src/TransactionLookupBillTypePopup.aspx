<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Bill Type Lookup</title></head>
<body>
    <form id="form1" runat="server">
        <w:Grid ID="gdBillTypes" runat="server">
            <w:GridColumn ID="gcBillType" runat="server" InternalColumnID="BillType" HeaderText="Bill Type" />
        </w:Grid>
        <w:NavigationBar ID="nbBillTypes" runat="server">
            <w:Button ID="btnSelect" runat="server" Text="Select" Handler="OnClickSelect" />
            <w:Button ID="btnClose" runat="server" Text="Close" CloseView="true" />
        </w:NavigationBar>
    </form>
</body>
</html>
