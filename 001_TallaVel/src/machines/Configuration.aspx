<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="machines_Configuration" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server">Server scripts</asp:Content>
<asp:Content ContentPlaceHolderID="cphHeader" runat="server"><div id="divServerName" runat="server"></div></asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<h3>Scripts enabled</h3>
<p><input type="checkbox" id="cbVSScriptsEnabled" runat="server" /> <label for="cbVSScriptsEnabled">Host scripts (Virtual Server events)</label><br />
<input type="checkbox" id="cbVMScriptsEnabled" runat="server" /> <label for="cbVMScriptsEnabled">Machine scripts (virtual machine events)</label></p>
<tv:FormButton ID="SaveEnabledButton" runat="server" Caption="Save" OnClick="saveScriptsEnabledClick()" Align="none" />
<h3>Script for each event (a command line; empty: none)</h3>
<table>
<tr><td>Virtual Server started</td><td><textarea id="VirtualServerStarted" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Virtual Server stopped</td><td><textarea id="VirtualServerStopped" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Machine launched</td><td><textarea id="VirtualMachineLaunched" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Machine state restored</td><td><textarea id="VirtualMachineStateRestored" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Machine state saved</td><td><textarea id="VirtualMachineStateSaved" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Machine turned off</td><td><textarea id="VirtualMachineTurnedOff" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Machine turned off by the guest</td><td><textarea id="VirtualMachineTurnedOffByGuest" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Machine reset</td><td><textarea id="VirtualMachineReset" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Machine without heartbeat</td><td><textarea id="VirtualMachineNoHeartbeat" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Machine processor error</td><td><textarea id="VirtualMachineProcessorError" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Host disk space warning</td><td><textarea id="VirtualMachineHostDiskSpaceWarning" runat="server" rows="1" cols="50"></textarea></td></tr>
<tr><td>Host disk space error</td><td><textarea id="VirtualMachineHostDiskSpaceError" runat="server" rows="1" cols="50"></textarea></td></tr>
</table>
</asp:Content>
<asp:Content ContentPlaceHolderID="cphButtons" runat="server">
<tv:FormButton ID="SaveScriptsButton" runat="server" Caption="Save scripts" OnClick="saveServerScriptsClick()" />
</asp:Content>
