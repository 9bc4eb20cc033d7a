<%@ Page Language="C#" AutoEventWireup="true" CodeFile="settingKDSSaleModeProperty.aspx.cs" Inherits="Preferences_settingKDSSaleModeProperty" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>KDS Setting</title>
    <script type="text/javascript">
        // The page links go to ?page=N as plain GET requests; the shop is kept in the session.
        function submitForm() {
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="Label1" runat="server"></asp:Label></h3>
        <asp:Label ID="Label3" runat="server"></asp:Label>
        <asp:DropDownList ID="ddListShop" runat="server"></asp:DropDownList>
        <asp:Button ID="btnReport" runat="server" OnClick="btnReport_Click" />
        <br />
        <asp:Label ID="lbError" runat="server" ForeColor="Red"></asp:Label>
        <br />
        <asp:Button ID="btnSave1" runat="server" Text="Save" OnClick="btnSave1_Click" />
        <div id="showReport" runat="server"></div>
        <asp:Button ID="btnSave2" runat="server" Text="Save" OnClick="btnSave2_Click" />
    </form>
</body>
</html>
