<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="views_List" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server">VM Views</asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<asp:Literal ID="litViews" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="CreateView" runat="server" Caption="Create a view" OnClick="editBusinessViewClick( 0 )" />
</asp:Content>
