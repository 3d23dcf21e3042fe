<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="servers_List" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server">Virtual Servers</asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<div id="serverList"><asp:Literal ID="Servers" runat="server" /></div>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="Finish" runat="server" Caption="Remove checked servers" OnClick="removeServersClick()" />
</asp:Content>
