<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="servers_RemoteControl" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server">Remote control <span id="spnServer" runat="server"></span><span id="divServerName" runat="server"></span></asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<p><asp:Literal ID="Message" runat="server" /></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="rcButton" runat="server" Caption="Continue" OnClick="remoteControlContinue()" />
</asp:Content>
