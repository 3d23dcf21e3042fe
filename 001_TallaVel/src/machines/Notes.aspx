<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="machines_Notes" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server">Notes: <span id="spnMachine" runat="server"></span></asp:Content>
<asp:Content ContentPlaceHolderID="cphHeader" runat="server">Server: <span id="spnServer" runat="server"></span></asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<textarea id="machineNotes" rows="10" cols="70"><asp:Literal ID="txtNotesValue" runat="server" /></textarea>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphError" runat="server"><!--PageError(--><asp:Literal ID="PageError" runat="server" /><!--)PageError--></asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="SaveSettings" runat="server" Caption="Save notes" OnClick="saveNotesClick()" />
</asp:Content>
