<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="machines_Info" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server"><span id="spnMachine" runat="server"></span></asp:Content>
<asp:Content ContentPlaceHolderID="cphHeader" runat="server">
<div id="divServerName" runat="server"></div>
<asp:Literal ID="LicenseLimits" runat="server" Visible="false"><div class="messageWARNING"><b>[Warning]</b></div></asp:Literal>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<div id="div2" runat="server">
<table>
<tr><td>Server:</td><td><span id="spnServer" runat="server"></span></td></tr>
<tr><td>State:</td><td><span id="spnState" runat="server"></span></td></tr>
</table>
</div>
<div id="div3" runat="server">
<p><a href="#" onclick="showPowerOptions(); return false;">Power options</a> |
<a href="#" onclick="showMediaOptions( 'visible' ); return false;">Media</a> |
<a href="#" onclick="showMachineNotes(); return false;">Notes</a> |
<a href="#" onclick="showServerScripts( currentMachine().server, currentMachine().configID ); return false;">Server scripts</a></p>
<p>Undo disks when the machine turns off:
<a href="#" onclick="setUndoActionClick( 'Commit' ); return false;">Commit</a> |
<a href="#" onclick="setUndoActionClick( 'Discard' ); return false;">Discard</a> |
<a href="#" onclick="setUndoActionClick( 'Keep' ); return false;">Keep</a></p>
</div>
<div id="divNotes" runat="server"></div>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<div id="div4" runat="server">
<tv:FormButton ID="btnPowerOn" runat="server" Visible="false" Caption="Turn on" OnClick="changeMachineState( 'Running' )" />
<tv:FormButton ID="btnRestore" runat="server" Visible="false" Caption="Restore" OnClick="changeMachineState( 'Running' )" />
<tv:FormButton ID="btnUnPause" runat="server" Visible="false" Caption="Resume" OnClick="changeMachineState( 'Running' )" />
<tv:FormButton ID="btnPause" runat="server" Visible="false" Caption="Pause" OnClick="changeMachineState( 'Paused' )" />
<tv:FormButton ID="btnSave" runat="server" Visible="false" Caption="Save state" OnClick="changeMachineState( 'Saved' )" />
<tv:FormButton ID="btnPowerOff" runat="server" Visible="false" Caption="Turn off" OnClick="changeMachineState( 'TurnedOff' )" />
<tv:FormButton ID="btnCreateImage" runat="server" Visible="false" Caption="Create library image" OnClick="createLibraryImageClick()" />
<tv:FormButton ID="btnRemove" runat="server" Visible="false" Caption="Remove from TallaVel" OnClick="deleteMachineClick()" />
</div>
</asp:Content>
