<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="servers_Status" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server"><span id="divServerName" runat="server"></span></asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<h3>Host</h3>
<div id="ServerStatus" runat="server"></div>
<h3>Virtual machines</h3>
<div id="Machines" runat="server"></div>
<h3>Last events</h3>
<div id="ServerEvents" runat="server">None</div>
</asp:Content>
