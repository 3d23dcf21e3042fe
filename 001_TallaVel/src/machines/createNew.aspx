<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="machines_createNew" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server"><asp:Literal ID="TitleText" runat="server" Text="Create a virtual machine" /></asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<asp:Literal ID="BusinessViewID" runat="server" />
<table>
<tr><td>Machine name:</td><td><input type="text" id="newMachineName" size="30" /></td></tr>
<tr><td>Memory (MB):</td><td><input type="text" id="newMachineMemory" size="6" value="256" /></td></tr>
<tr><td>Disk size (GB):</td><td><input type="text" id="newMachineDiskSize" size="6" value="16" /></td></tr>
<tr><td>Disk bus:</td><td><select id="newMachineDiskBus"><option value="IDE">IDE</option><option value="SCSI">SCSI</option></select></td></tr>
<tr><td>Network adapter:</td><td><select id="NetworkAdapter" runat="server"></select></td></tr>
</table>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="Next" runat="server" Caption="Create" OnClick="createVirtualMachineClick()" />
<tv:FormButton ID="Cancel" runat="server" Caption="Cancel" OnClick="showServerOptions( currentServer() )" />
</asp:Content>
