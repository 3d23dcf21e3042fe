<%@ Page Language="C#" MasterPageFile="~/Dialog.master" Inherits="servers_DiscoveryWizard" %>
<%@ Register TagPrefix="tv" TagName="FormButton" Src="~/controls/FormButton.ascx" %>
<asp:Content ContentPlaceHolderID="cphTitle" runat="server">Discovery Wizard</asp:Content>
<asp:Content ContentPlaceHolderID="cphContent" runat="server">
<div id="discoverStep1" class="wizardStep">
<p>What do you want to discover?</p>
<p><input type="radio" name="discoverWhat" id="discoverWhatHost" value="host" checked="checked" /> <label for="discoverWhatHost">A Virtual Server host, by its name</label></p>
<p><input type="radio" name="discoverWhat" id="discoverWhatDomain" value="domain" /> <label for="discoverWhatDomain">The Virtual Server hosts of a domain (LDAP)</label></p>
<tv:FormButton ID="Discover1" runat="server" Caption="Next" OnClick="discoveryWizardNext()" />
</div>
<div id="discoverStep2" class="wizardStep" style="display: none">
<p>Host name: <input type="text" id="discoverHost" size="40" /></p>
<p>TallaVel connects to the host with the account of the Global Settings and registers it with its virtual machines.</p>
<tv:FormButton ID="Discover2" runat="server" Caption="Discover" OnClick="discoverHostClick()" />
<tv:FormButton ID="Discover2Back" runat="server" Caption="Back" OnClick="discoveryWizardStep( 1 )" />
</div>
<div id="discoverStep3" class="wizardStep" style="display: none">
<p>Domain (LDAP server[:port]): <input type="text" id="discoverDomain" size="40" /></p>
<p>TallaVel searches the directory for computers offering the Virtual Server service (vssrvc).</p>
<tv:FormButton ID="Discover3" runat="server" Caption="Search" OnClick="discoverDomainClick()" />
<tv:FormButton ID="Discover3Back" runat="server" Caption="Back" OnClick="discoveryWizardStep( 1 )" />
</div>
<div id="discoverStep4" class="wizardStep" style="display: none">
<p>Servers found (check the ones to add):</p>
<div id="foundServers"></div>
<tv:FormButton ID="Discover4" runat="server" Caption="Add servers" OnClick="addServersClick()" />
<tv:FormButton ID="Discover4Back" runat="server" Caption="Back" OnClick="discoveryWizardStep( 3 )" />
</div>
<div id="discoverStep5" class="wizardStep" style="display: none">
<p>The servers were added: TallaVel is discovering them now; they show in the menu and in the server list.</p>
<div id="addedServers"></div>
<tv:FormButton ID="Discover5" runat="server" Caption="Finish" OnClick="showServers()" />
<tv:FormButton ID="Discover5Back" runat="server" Caption="Discover more" OnClick="discoveryWizardStep( 1 )" />
</div>
</asp:Content>
