<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="views_Edit" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server"><asp:Literal ID="TitleText" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<asp:Literal ID="BusinessViewID" runat="server" />
<div id="viewStep1" class="wizardStep">
<p>View name: <input type="text" id="viewName" size="40" value="<%: ViewName %>" /></p>
<tv:FormButton ID="Next" runat="server" Caption="Next" OnClick="editViewStep( 2 )" />
</div>
<div id="viewStep2" class="wizardStep" style="display: none">
<p>Machines in the view:</p>
<div id="viewMachines"><asp:Literal ID="Machines" runat="server" /></div>
<tv:FormButton ID="Finish" runat="server" Caption="Save" OnClick="saveBusinessViewClick()" />
<tv:FormButton ID="Back" runat="server" Caption="Back" OnClick="editViewStep( 1 )" />
</div>
</asp:Content>
