// TallaVel console client, for default.aspx (Default.master) and the popup pages shown in its
// #popupFrame: the menu, the content area, messages, the Ping loop that brings the server's
// responses and running tasks, and a handler for every button of the views.
// The AJAX proxy is DefaultMaster.<Method>( args..., callback ); callback( res ) gets res.value, res.error.

var tv = {
	content: null,      // URL of the page shown in #content
	server: "",         // server of the pages shown (status, options, reconnect, scripts...)
	machine: null,      // { server, configID, name } of the machine shown
	popup: "",          // "power" or "media" while #popupFrame shows
	pending: {},        // worker command ID -> { done, errors }
	anonymous: null,    // { done, errors } of the last command answered without an ID
	errors: 0,          // count of error responses, so a command that failed does not report success
	messages: [],       // messages waiting while one shows
	messageScript: null,
	graphTimer: null
};

function $id( id )
{
	return document.getElementById( id );
}

function enc( text )
{
	return encodeURIComponent( text );
}

function trim( text )
{
	return text.replace( /^\s+|\s+$/g, "" );
}

function runScript( script )
{
	if ( script ) eval( script );
}

function startTallaVel( startup )
{
	document.forms[ 0 ].onsubmit = function() { return false; }; // no postback of the main page
	loadMenu();
	ping();
	startup();
}

function currentServer()
{
	return tv.server;
}

function currentMachine()
{
	return tv.machine ? tv.machine : {};
}

// Messages

function ajaxFailed( res )
{
	if ( res.error == null ) return false;
	showMessage( res.error.Message, "", false );
	return true;
}

function showMessage( text, log, success, script )
{
	if ( $id( "message" ).style.display == "block" )
	{
		tv.messages.push( [ text, log, success, script ] );
		return;
	}
	text = text ? text : "";
	var warning = text.indexOf( "[WARNING]" ) == 0;
	if ( warning ) text = text.substring( 9 );
	$id( "messageText" ).innerHTML = text.replace( /\n/g, "<br>" );
	$id( "messageText" ).className = success ? "messageOK" : ( warning ? "messageWARNING" : "messageERROR" );
	$id( "messageLog" ).innerHTML = log ? log : "";
	$id( "message" ).style.display = "block";
	tv.messageScript = script;
}

function closeMessage()
{
	$id( "message" ).style.display = "none";
	var script = tv.messageScript;
	tv.messageScript = null;
	runScript( script );
	if ( tv.messages.length > 0 ) showMessage.apply( null, tv.messages.shift() );
}

function notify( text )
{
	$id( "status" ).innerHTML = text;
}

function toggleDisplay( id )
{
	var element = $id( id );
	element.style.display = element.style.display == "none" ? "block" : "none";
}

// Content area

function loadContent( url, script, done )
{
	DefaultMaster.LoadContent( url, script ? script : "", function( res )
	{
		if ( ajaxFailed( res ) ) return;
		var result = res.value;
		if ( !result.Success )
		{
			showMessage( result.Message, result.Log, false );
			return;
		}
		hidePopup();
		tv.content = url;
		$id( "content" ).innerHTML = result.Log;
		notify( "" );
		runScript( result.Script );
		if ( done ) done();
	} );
}

function reloadContent()
{
	if ( tv.content ) loadContent( tv.content );
}

function contentIs( page )
{
	return tv.content != null && tv.content.indexOf( page ) == 0;
}

function clearContent( text )
{
	hidePopup();
	tv.content = null;
	$id( "content" ).innerHTML = "";
	notify( text );
}

// Menu

function loadMenu()
{
	DefaultMaster.GetMenu( "", function( res )
	{
		if ( ajaxFailed( res ) ) return;
		$id( "menu" ).innerHTML = "";
		$id( "menu" ).appendChild( renderMenuItem( res.value ) );
	} );
}

function renderMenuItem( item )
{
	var node = document.createElement( "div" );
	node.id = "menu_" + item.Code;
	node.className = "menuItem level" + item.Level;
	node.tvServer = item.ServerName;
	node.tvServerID = item.ServerID;
	node.tvConfigID = item.ConfigID;
	var caption = document.createElement( "div" );
	caption.className = "caption " + item.Class;
	if ( item.Thumbnail )
		caption.innerHTML = "<img src='" + item.Thumbnail + "' width=64 height=48>";
	else
		caption.innerHTML = item.Caption;
	if ( item.Hint ) caption.title = item.Hint;
	if ( item.OnClick ) caption.onclick = function() { eval( item.OnClick ); return false; };
	node.appendChild( caption );
	var children = document.createElement( "div" );
	children.className = "subMenu";
	for ( var i = 0; i < item.SubMenu.length; i++ )
	{
		var child = item.SubMenu[ i ];
		child.Level = item.Level + 1;
		children.appendChild( renderMenuItem( child ) );
	}
	node.appendChild( children );
	return node;
}

// Replaces one node of the menu (a server through GetServerMenu, a machine of a server through
// GetMachineMenu, any other through GetMenu);
// the whole menu when the node is not shown.
function updateMenu( code )
{
	var node = $id( "menu_" + code );
	if ( node == null )
	{
		loadMenu();
		return;
	}
	var level = parseInt( node.className.replace( /.*level/, "" ) );
	var replace = function( res )
	{
		if ( res.error != null || res.value == null )
		{
			loadMenu();
			return;
		}
		res.value.Level = level;
		node.parentNode.replaceChild( renderMenuItem( res.value ), node );
	};
	if ( code.indexOf( "vs_" ) == 0 && node.tvServer )
		DefaultMaster.GetServerMenu( node.tvServer, replace );
	else if ( code.indexOf( "vm_" ) == 0 && node.tvConfigID )
		DefaultMaster.GetMachineMenu( node.tvServer, node.tvConfigID, replace );
	else
		DefaultMaster.GetMenu( code, replace );
}

// Server responses

function ping()
{
	DefaultMaster.Ping( function( res )
	{
		if ( res.error != null )
		{
			showMessage( res.error.Message, "", false, "document.location.href = 'Connect.aspx'" );
			return;
		}
		showTasks( res.value.Tasks );
		for ( var i = 0; i < res.value.Responses.length; i++ )
			handleResponse( res.value.Responses[ i ] );
		setTimeout( ping, 2000 );
	} );
}

function showTasks( tasks )
{
	var html = "";
	for ( var i = 0; i < tasks.length; i++ )
	{
		var task = tasks[ i ];
		html += "<div class=task>" + task.Description + ( task.MachineName ? " (" + task.ServerName + "/" + task.MachineName + ")" : "" ) +
			": " + ( task.Complete ? "complete" : task.Percentage + "%" ) + "</div>";
	}
	$id( "tasks" ).innerHTML = html;
}

function handleResponse( response )
{
	switch ( response.Code )
	{
		case "CommandComplete":
			commandComplete( response.Message );
			break;
		case "Message":
			if ( !response.Success ) tv.errors++;
			showMessage( response.Message, response.Log, response.Success, response.Script );
			break;
		case "Error":
			tv.errors++;
			showMessage( response.Message, response.Log, false, response.Script );
			break;
		case "UpdateMenu":
			updateMenu( response.Message );
			if ( response.Message == "Servers" && contentIs( "servers/List.aspx" ) ) reloadContent();
			if ( response.Message == "BusinessViews" && contentIs( "views/List.aspx" ) ) reloadContent();
			break;
		case "UpdateWindow":
		case "UpdateMachine":
			updateMenu( response.Message );
			if ( contentIs( "machines/Info.aspx" ) ) reloadContent();
			break;
		case "AddServers":
			showFoundServers( response.Message );
			break;
		case "ConfirmAddServer":
			if ( confirm( "Access to " + response.Message + " was denied (" + response.Log + "). Register the server anyway?" ) )
				DefaultMaster.RegisterServer( response.Message, response.Log, startCommand() );
			break;
	}
}

// Worker commands: the AJAX call answers an OperationResult whose Message is the command ID
// (empty for some commands); the worker answers later through Ping.

function startCommand( done )
{
	return function( res )
	{
		if ( ajaxFailed( res ) ) return;
		var result = res.value;
		if ( !result.Success )
		{
			showMessage( result.Message, result.Log, false );
			return;
		}
		var entry = { done: done, errors: tv.errors };
		if ( result.Message ) tv.pending[ result.Message ] = entry;
		else tv.anonymous = entry;
	};
}

function commandComplete( id )
{
	var entry = tv.pending[ id ];
	if ( entry ) delete tv.pending[ id ];
	else
	{
		entry = tv.anonymous;
		tv.anonymous = null;
	}
	if ( entry && entry.done && entry.errors == tv.errors ) entry.done();
}

// Answers of the methods that work at once (an OperationResult)
function directResult( text )
{
	return function( res )
	{
		if ( ajaxFailed( res ) ) return;
		if ( res.value.Success ) showMessage( text, "", true );
		else showMessage( res.value.Message, res.value.Log, false );
	};
}

// Global settings, update check, library, database

function showGlobalSettings()
{
	loadContent( "servers/GlobalSettings.aspx" );
}

function saveGlobalSettingsClick()
{
	var password = $id( "password" ).value;
	if ( password != $id( "confirmPassword" ).value )
	{
		showMessage( "The password and its confirmation differ.", "", false );
		return;
	}
	if ( password == "" && $id( "passwordRequired" ) )
	{
		showMessage( "Please enter the password of the account.", "", false );
		return;
	}
	DefaultMaster.SetGlobalSettings( $id( "ISOPath" ).value, $id( "autoUpdate" ).checked, trim( $id( "login" ).value ),
		trim( $id( "domain" ).value ), password, trim( $id( "LibPath" ).value ), startCommand( function()
	{
		showMessage( "Global settings saved.", "", true );
		showGlobalSettings();
	} ) );
	notify( "Saving global settings..." );
}

function checkUpdate( interactive )
{
	DefaultMaster.CheckUpdate( interactive, function( res )
	{
		if ( ajaxFailed( res ) ) return;
		var result = res.value;
		if ( result.Code == "Update" )
			showMessage( "A new version of TallaVel is available (build " + result.Message + ").", "", true );
		else if ( interactive )
			showMessage( result.Code == "OK" ? result.Message : "Can't check for updates: " + result.Message, "", result.Code == "OK" );
	} );
}

function deleteLibraryImageClick( name )
{
	if ( !confirm( "Delete the library image " + name + "?" ) ) return;
	DefaultMaster.DeleteLibraryImage( name, startCommand( function()
	{
		if ( contentIs( "servers/GlobalSettings.aspx" ) ) showGlobalSettings();
	} ) );
}

function clearDatabaseClick()
{
	if ( !confirm( "Remove every server, machine and view, and the licence, from the database?" ) ) return;
	loadContent( "admin/clearDatabase.aspx", "", function()
	{
		tv.anonymous = { done: loadMenu, errors: tv.errors };
	} );
}

// Discovery wizard

function showDiscoveryWizard( host )
{
	loadContent( "servers/DiscoveryWizard.aspx", "", function()
	{
		if ( host )
		{
			$id( "discoverHost" ).value = host;
			discoveryWizardStep( 2 );
		}
	} );
}

function discoveryWizardStep( step )
{
	for ( var i = 1; $id( "discoverStep" + i ); i++ )
		$id( "discoverStep" + i ).style.display = i == step ? "block" : "none";
}

function discoveryWizardNext()
{
	discoveryWizardStep( $id( "discoverWhatDomain" ).checked ? 3 : 2 );
}

function discoverHostClick()
{
	var host = trim( $id( "discoverHost" ).value );
	if ( host == "" )
	{
		showMessage( "Please enter the name of the host.", "", false );
		return;
	}
	DefaultMaster.Discover( host, startCommand() );
	notify( "Discovering " + host + "..." );
}

function discoverDomainClick()
{
	var domain = trim( $id( "discoverDomain" ).value );
	if ( domain == "" )
	{
		showMessage( "Please enter the domain's LDAP server.", "", false );
		return;
	}
	DefaultMaster.DiscoverDomain( domain, startCommand() );
	notify( "Searching " + domain + "..." );
}

function showFoundServers( html )
{
	var show = function()
	{
		notify( "" );
		$id( "foundServers" ).innerHTML = html;
		discoveryWizardStep( 4 );
	};
	if ( $id( "foundServers" ) ) show();
	else loadContent( "servers/DiscoveryWizard.aspx", "", show );
}

// Values of the checked boxes in the element whose name starts with the prefix
function checkedValues( containerID, prefix )
{
	var values = [];
	var inputs = $id( containerID ).getElementsByTagName( "input" );
	for ( var i = 0; i < inputs.length; i++ )
	{
		var input = inputs[ i ];
		if ( input.type == "checkbox" && input.checked && input.name.indexOf( prefix ) == 0 && input.name != "selectAllServers" )
			values.push( input.value );
	}
	return values;
}

function selectServers( checked )
{
	var inputs = $id( "content" ).getElementsByTagName( "input" );
	for ( var i = 0; i < inputs.length; i++ )
		if ( inputs[ i ].type == "checkbox" && inputs[ i ].name.indexOf( "Server" ) == 0 ) inputs[ i ].checked = checked;
}

function addServersClick()
{
	var servers = checkedValues( "foundServers", "Server" );
	if ( servers.length == 0 )
	{
		showMessage( "Please check the servers to add.", "", false );
		return;
	}
	DefaultMaster.AddServers( servers.join( "," ), startCommand( function()
	{
		if ( !$id( "addedServers" ) ) return;
		$id( "addedServers" ).innerHTML = servers.join( "<br>" );
		discoveryWizardStep( 5 );
	} ) );
}

// Servers

function showServers()
{
	loadContent( "servers/List.aspx" );
}

function removeServersClick()
{
	var servers = checkedValues( "serverList", "Server" );
	if ( servers.length == 0 )
	{
		showMessage( "Please check the servers to remove.", "", false );
		return;
	}
	if ( !confirm( "Remove the " + servers.length + " checked server(s) and their machines from TallaVel?" ) ) return;
	DefaultMaster.RemoveServers( servers.join( "," ), startCommand( showServers ) );
}

function refreshServersStatus()
{
	DefaultMaster.DiscoverServers( startCommand() );
	var nodes = $id( "menu" ).getElementsByTagName( "div" );
	for ( var i = 0; i < nodes.length; i++ )
	{
		var node = nodes[ i ];
		if ( node.tvServer && node.id == "menu_vs_" + node.tvServerID )
		{
			DefaultMaster.RefreshServer( node.tvServer, startCommand() );
			DefaultMaster.GetServerState( node.tvServer, function( res )
			{
				if ( res.error == null ) notify( res.value.Name + ": " + res.value.State );
			} );
		}
	}
	setTimeout( function() { updateMenu( "Servers" ); }, 3000 );
}

function showServerStatus( name )
{
	tv.server = name;
	loadContent( "servers/Status.aspx?ServerName=" + enc( name ), "", startGraphRefresh );
}

// Reloads the graphs of the status page every 5 seconds while it shows
function startGraphRefresh()
{
	clearInterval( tv.graphTimer );
	var url = tv.content;
	tv.graphTimer = setInterval( function()
	{
		if ( tv.content != url )
		{
			clearInterval( tv.graphTimer );
			return;
		}
		var images = $id( "content" ).getElementsByTagName( "img" );
		for ( var i = 0; i < images.length; i++ )
			if ( /(^| )graph( |$)/.test( images[ i ].className ) )
				images[ i ].src = images[ i ].getAttribute( "baseUrl" ) + "&Time=" + new Date().getTime();
	}, 5000 );
}

function showServer( name )
{
	DefaultMaster.GetServerState( name, function( res )
	{
		if ( ajaxFailed( res ) ) return;
		if ( res.value.State == "Connected" ) showServerOptions( name );
		else disconnectedServerClick( name );
	} );
}

function showServerOptions( name )
{
	tv.server = name;
	loadContent( "servers/Options.aspx?ServerName=" + enc( name ) );
}

function disconnectedServerClick( name )
{
	tv.server = name;
	loadContent( "servers/Reconnect.aspx?Server=" + enc( name ) );
}

function reconnectServerClick( name )
{
	DefaultMaster.ReconnectServer( name, startCommand() );
	notify( "Reconnecting " + name + "..." );
}

function deleteServerClick( name )
{
	if ( !confirm( "Delete the server " + name + " and its machines from TallaVel?" ) ) return;
	DefaultMaster.DeleteServer( name, startCommand( function() { clearContent( "Server " + name + " deleted." ); } ) );
}

function saveServerSettingsClick()
{
	DefaultMaster.SetServerSettings( tv.server, $id( "serverISOPath" ).value, startCommand() );
}

function rescanServerClick()
{
	DefaultMaster.Discover( tv.server, startCommand() );
	notify( "Rescanning " + tv.server + "..." );
}

function serverAccountChanged()
{
	var global = $id( "accountGlobal" ).checked;
	$id( "login" ).disabled = global;
	$id( "domain" ).disabled = global;
	$id( "password" ).disabled = global;
}

function setServerAccountClick()
{
	var server = tv.server;
	var global = $id( "accountGlobal" ).checked;
	var login = global ? "" : trim( $id( "login" ).value );
	if ( !global && login == "" )
	{
		showMessage( "Please enter the login of the server's account.", "", false );
		return;
	}
	DefaultMaster.SetServerAccount( server, login, global ? "" : trim( $id( "domain" ).value ), global ? "" : $id( "password" ).value,
		startCommand( function()
	{
		showMessage( "The account of " + server + " is set; TallaVel connected with it.", "", true );
		showServerOptions( server );
	} ) );
	notify( "Connecting to " + server + "..." );
}

// Remote control

function showRemoteControl( name )
{
	tv.server = name;
	loadContent( "servers/RemoteControl.aspx?ServerName=" + enc( name ) );
}

function enableVMRC( name )
{
	DefaultMaster.EnableVMRC( name, startCommand( function()
	{
		showMessage( "VMRC is enabled on " + name + ".", "", true );
		showRemoteControl( name );
	} ) );
}

function remoteControlContinue()
{
	var machine = currentMachine();
	if ( machine.server == tv.server ) showMachineInfo( machine.server, machine.configID, machine.name );
	else showServerStatus( tv.server );
}

function remoteControl( server, configID, name )
{
	tv.machine = { server: server, configID: configID, name: name };
	tv.server = server;
	DefaultMaster.CanRemoteControlServer( server, function( res )
	{
		if ( ajaxFailed( res ) ) return;
		switch ( res.value )
		{
			case "VMRC":
				showRemoteControl( server );
				break;
			case "License":
				showMessage( "[WARNING]Remote control needs a valid TallaVel license.", "", false );
				showMachineInfo( server, configID, name );
				break;
			default:
				showMachineInfo( server, configID, name );
		}
	} );
}

// Server scripts (SaveEnabled and SaveServerScripts answer at once)

function showServerScripts( server, configID )
{
	tv.server = server;
	loadContent( "machines/Configuration.aspx?ServerName=" + enc( server ) + "&ConfigID=" + enc( configID ? configID : "" ) );
}

function saveScriptsEnabledClick()
{
	DefaultMaster.SaveEnabled( tv.server, $id( "cbVSScriptsEnabled" ).checked, $id( "cbVMScriptsEnabled" ).checked,
		directResult( "Script settings saved." ) );
}

function saveServerScriptsClick()
{
	var events = [ "VirtualServerStarted", "VirtualServerStopped", "VirtualMachineLaunched", "VirtualMachineStateRestored",
		"VirtualMachineStateSaved", "VirtualMachineTurnedOff", "VirtualMachineTurnedOffByGuest", "VirtualMachineReset",
		"VirtualMachineNoHeartbeat", "VirtualMachineProcessorError", "VirtualMachineHostDiskSpaceWarning", "VirtualMachineHostDiskSpaceError" ];
	var args = [ tv.server ];
	for ( var i = 0; i < events.length; i++ ) args.push( $id( events[ i ] ).value );
	args.push( directResult( "Server scripts saved." ) );
	DefaultMaster.SaveServerScripts.apply( DefaultMaster, args );
}

// Machines

function clickMachineInfo( server, configID, name )
{
	showMachineInfo( server, configID, name );
}

function showMachineInfo( server, configID, name )
{
	tv.machine = { server: server, configID: configID, name: name };
	tv.server = server;
	loadContent( "machines/Info.aspx?Server=" + enc( server ) + "&ConfigID=" + enc( configID ) );
}

function machineQuery()
{
	return "Server=" + enc( tv.machine.server ) + "&ConfigID=" + enc( tv.machine.configID );
}

function machineChanged()
{
	if ( contentIs( "machines/Info.aspx" ) ) reloadContent();
}

function changeMachineState( state )
{
	var machine = currentMachine();
	DefaultMaster.ChangeMachineState( machine.server, machine.configID, state, startCommand( machineChanged ) );
	notify( "Changing the state of " + machine.name + "..." );
}

function machineAction( action )
{
	var machine = currentMachine();
	DefaultMaster.MachineAction( machine.server, machine.configID, action, startCommand( machineChanged ) );
	notify( action + ": " + machine.name + "..." );
}

function createLibraryImageClick()
{
	var machine = currentMachine();
	DefaultMaster.CreateLibraryImage( machine.server, machine.configID, startCommand( function()
	{
		showMessage( "Library image of " + machine.name + " created.", "", true );
	} ) );
}

function deleteMachineClick()
{
	var machine = currentMachine();
	if ( !confirm( "Remove the machine " + machine.name + " from TallaVel?" ) ) return;
	DefaultMaster.DeleteMachine( machine.server, machine.configID, startCommand( function()
	{
		clearContent( "Machine " + machine.name + " removed." );
	} ) );
}

function setUndoActionClick( action )
{
	var machine = currentMachine();
	DefaultMaster.SetUndoAction( machine.server, machine.configID, action, startCommand( function()
	{
		notify( "Undo disks action of " + machine.name + ": " + action + "." );
	} ) );
}

function showMachineNotes()
{
	loadContent( "machines/Notes.aspx?" + machineQuery() );
}

function saveNotesClick()
{
	var machine = currentMachine();
	DefaultMaster.SetMachineNotes( machine.server, machine.configID, $id( "machineNotes" ).value, startCommand( function()
	{
		showMessage( "Notes of " + machine.name + " saved.", "", true );
		showMachineInfo( machine.server, machine.configID, machine.name );
	} ) );
}

function createMachineClick()
{
	loadContent( "machines/createNew.aspx?ServerName=" + enc( tv.server ) );
}

function createVirtualMachineClick()
{
	var info = {
		ServerName: tv.server,
		MachineName: trim( $id( "newMachineName" ).value ),
		Memory: parseInt( $id( "newMachineMemory" ).value, 10 ),
		DiskSize: parseInt( $id( "newMachineDiskSize" ).value, 10 ),
		DiskBus: $id( "newMachineDiskBus" ).value,
		NetworkAdapter: $id( "NetworkAdapter" ).value
	};
	if ( info.MachineName == "" || !( info.Memory > 0 ) || !( info.DiskSize > 0 ) )
	{
		showMessage( "Please enter the machine's name, its memory (MB) and its disk size (GB).", "", false );
		return;
	}
	DefaultMaster.CreateVirtualMachine( info, startCommand() );
	notify( "Creating " + info.MachineName + "..." );
}

// Power and media popups (#popupFrame); their pages call parent.* and highlightPopupRow

function showPopup( kind, page )
{
	var frame = $id( "popupFrame" );
	frame.src = page + "?" + machineQuery() + "&Time=" + new Date().getTime();
	frame.style.display = "block";
	tv.popup = kind;
}

function hidePopup()
{
	var frame = $id( "popupFrame" );
	if ( !frame || tv.popup == "" ) return;
	frame.style.display = "none";
	frame.src = "about:blank";
	tv.popup = "";
}

function showPowerOptions()
{
	if ( tv.popup == "power" ) hidePopup();
	else if ( tv.machine ) showPopup( "power", "machines/PowerOptions.aspx" );
}

function showMediaOptions( visibility )
{
	if ( visibility == "hidden" ) hidePopup();
	else if ( tv.machine ) showPopup( "media", "machines/MediaOptions.aspx" );
}

function insertISOImage( server, configID, file )
{
	DefaultMaster.InsertISOImage( server, configID, file, startCommand( function()
	{
		notify( file ? "Media inserted: " + file : "Media ejected." );
	} ) );
}

function highlightPopupRow( row, on )
{
	var cells = [ $id( "popupRow" + row + "icon" ), $id( "popupRow" + row + "caption" ) ];
	for ( var i = 0; i < cells.length; i++ )
		if ( cells[ i ] ) cells[ i ].style.backgroundColor = on ? "#cde" : "";
}

// VM views

function showBusinessViews()
{
	loadContent( "views/List.aspx" );
}

function editBusinessViewClick( id )
{
	loadContent( "views/Edit.aspx?ID=" + id );
}

function editViewStep( step )
{
	if ( step == 2 && trim( $id( "viewName" ).value ) == "" )
	{
		showMessage( "Please enter the name of the view.", "", false );
		return;
	}
	$id( "viewStep1" ).style.display = step == 1 ? "block" : "none";
	$id( "viewStep2" ).style.display = step == 2 ? "block" : "none";
}

function saveBusinessViewClick()
{
	var name = trim( $id( "viewName" ).value );
	if ( name == "" )
	{
		showMessage( "Please enter the name of the view.", "", false );
		return;
	}
	DefaultMaster.UpdateView( parseInt( $id( "BusinessViewID" ).value, 10 ), name, checkedValues( "viewMachines", "VirtualMachineID" ).join( "," ),
		startCommand() );
}

function deleteBusinessViewClick( id )
{
	if ( !confirm( "Delete this VM view?" ) ) return;
	DefaultMaster.DeleteBusinessView( id, startCommand( function()
	{
		if ( contentIs( "views/" ) ) showBusinessViews();
	} ) );
}
