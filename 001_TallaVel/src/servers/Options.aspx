<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="servers_Options" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server"><span id="divServerName" runat="server"></span> - Options</asp:Content>
<asp:Content ContentPlaceHolderID="cphHeader" runat="server">
<asp:Literal ID="LicenseLimits" runat="server" Visible="false"><div class="messageWARNING"><b>[Warning]</b></div></asp:Literal>
<p><a href="#" onclick="showServerStatus( currentServer() ); return false;">Status</a> |
<a href="#" onclick="showServerScripts( currentServer() ); return false;">Server scripts</a> |
<a href="#" onclick="showRemoteControl( currentServer() ); return false;">Remote control (VMRC)</a></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<h3>ISO image folders (one a line; empty: the global ones)</h3>
<textarea id="serverISOPath" rows="3" cols="60"><asp:Literal ID="ISOPathContent" runat="server" /></textarea>
<tv:FormButton ID="SaveSettings" runat="server" Caption="Save ISO folders" OnClick="saveServerSettingsClick()" Align="none" />
<h3>Virtual machines</h3>
<tv:FormButton ID="RescanVMs" runat="server" Caption="Rescan machines" OnClick="rescanServerClick()" Align="none" />
<tv:FormButton ID="btnCreate" runat="server" Caption="Create a machine" OnClick="createMachineClick()" Align="none" />
<h3>Account</h3>
<p><input type="radio" name="account" id="accountGlobal" runat="server" onclick="serverAccountChanged()" /> <label for="accountGlobal">Use the global account</label><br />
<input type="radio" name="account" id="accountServer" runat="server" onclick="serverAccountChanged()" /> <label for="accountServer">Use this account for this server:</label></p>
<table>
<tr><td>Login:</td><td><input type="text" id="login" runat="server" /></td></tr>
<tr><td>Domain:</td><td><input type="text" id="domain" runat="server" /></td></tr>
<tr><td>Password:</td><td><input type="password" id="password" runat="server" /></td></tr>
</table>
<tv:FormButton ID="btnSetAccount" runat="server" Caption="Set account" OnClick="setServerAccountClick()" Align="none" />
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="btnDelete" runat="server" Caption="Delete server" OnClick="deleteServerClick( currentServer() )" />
</asp:Content>
