<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="servers_GlobalSettings" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server">Global Settings</asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<h3>License</h3>
<table><asp:Literal ID="LicenseInfo" runat="server" /></table>
<h3>Updates</h3>
<input type="checkbox" id="autoUpdate" runat="server" /> Check for updates automatically
<tv:FormButton ID="btnCheckUpdate" runat="server" Caption="Check now" OnClick="checkUpdate( true )" Align="none" />
<h3>Virtual Server account</h3>
<asp:Literal ID="loginInfo" runat="server" />
<table>
<tr><td>Login:</td><td><input type="text" id="login" runat="server" /></td></tr>
<tr><td>Domain:</td><td><input type="text" id="domain" runat="server" /></td></tr>
<tr><td>Password:</td><td><input type="password" id="password" runat="server" /></td></tr>
<tr><td>Confirm password:</td><td><input type="password" id="confirmPassword" runat="server" /></td></tr>
</table>
<h3>ISO image folders (one a line)</h3>
<textarea id="ISOPath" runat="server" rows="3" cols="60"></textarea>
<h3>Library folder</h3>
<textarea id="LibPath" runat="server" rows="1" cols="60"></textarea>
<asp:Literal ID="LibImages" runat="server" />
<h3>Database</h3>
<a href="#" onclick="clearDatabaseClick(); return false;">Clear database</a>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="saveSettingsButton" runat="server" Caption="Save" OnClick="saveGlobalSettingsClick()" />
</asp:Content>
