<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="servers_Reconnect" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server"><span id="divServerName" runat="server"></span> - Disconnected</asp:Content>
<asp:Content ContentPlaceHolderID="cphHeader" runat="server">
<p>TallaVel is not connected to <b><span id="spnServerName" runat="server"></span></b>.</p>
<table><tr><td><asp:Literal ID="litError" runat="server" /></td></tr></table>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<h3>Account</h3>
<p><input type="radio" name="account" id="accountGlobal" runat="server" onclick="serverAccountChanged()" /> <label for="accountGlobal">Use the global account</label><br />
<input type="radio" name="account" id="accountServer" runat="server" onclick="serverAccountChanged()" /> <label for="accountServer">Use this account for this server:</label></p>
<table>
<tr><td>Login:</td><td><input type="text" id="login" runat="server" /></td></tr>
<tr><td>Domain:</td><td><input type="text" id="domain" runat="server" /></td></tr>
<tr><td>Password:</td><td><input type="password" id="password" runat="server" /></td></tr>
</table>
<tv:FormButton ID="btnSetAccount" runat="server" Caption="Set account and reconnect" OnClick="setServerAccountClick()" Align="none" />
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="btnDelete" runat="server" Caption="Delete server" />
<tv:FormButton ID="btnReconnect" runat="server" Caption="Reconnect" />
</asp:Content>
