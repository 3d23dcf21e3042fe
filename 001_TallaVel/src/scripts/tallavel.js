// TallaVel console client: the menu, the content area, messages, and the Ping loop that brings
// the server's responses and running tasks.

var pingTimer = null;
var currentContent = null;
var messageScript = null;

function startTallaVel( startup )
{
	loadMenu();
	ping();
	startup();
}

function $id( id )
{
	return document.getElementById( id );
}

function runScript( script )
{
	if ( script ) eval( script );
}

function ajaxFailed( res )
{
	if ( res.error == null ) return false;
	showMessage( res.error.Message, "", false );
	return true;
}

// Messages

function showMessage( text, log, success, script )
{
	var warning = text.indexOf( "[WARNING]" ) == 0;
	if ( warning ) text = text.substring( 9 );
	$id( "messageText" ).innerHTML = text;
	$id( "messageText" ).className = success ? "messageOK" : ( warning ? "messageWARNING" : "messageERROR" );
	$id( "messageLog" ).innerHTML = log ? log : "";
	$id( "message" ).style.display = "block";
	messageScript = script;
}

function closeMessage()
{
	$id( "message" ).style.display = "none";
	var script = messageScript;
	messageScript = null;
	runScript( script );
}

function toggleDisplay( id )
{
	var element = $id( id );
	element.style.display = element.style.display == "none" ? "block" : "none";
}

// Content area

function loadContent( url, script )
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
		currentContent = url;
		$id( "content" ).innerHTML = result.Log;
		runScript( result.Script );
	} );
}

function reloadContent()
{
	if ( currentContent ) loadContent( currentContent );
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

function updateMenu( code )
{
	var node = $id( "menu_" + code );
	if ( node == null )
	{
		loadMenu();
		return;
	}
	var level = parseInt( node.className.replace( /.*level/, "" ) );
	DefaultMaster.GetMenu( code, function( res )
	{
		if ( res.error != null || res.value == null )
		{
			loadMenu();
			return;
		}
		res.value.Level = level;
		node.parentNode.replaceChild( renderMenuItem( res.value ), node );
	} );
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
		pingTimer = setTimeout( ping, 2000 );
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
			showMessage( response.Message, response.Log, response.Success, response.Script );
			break;
		case "Error":
			showMessage( response.Message, response.Log, false, response.Script );
			break;
		case "UpdateMenu":
			updateMenu( response.Message );
			break;
		case "UpdateWindow":
		case "UpdateMachine":
			updateMenu( response.Message );
			if ( currentContent && currentContent.indexOf( "machines/" ) == 0 ) reloadContent();
			break;
		case "UpdateTasks":
			break;
		case "AddServers":
			showFoundServers( response.Message );
			break;
		case "ConfirmAddServer":
			if ( confirm( "Access to " + response.Message + " was denied (" + response.Log + "). Register the server anyway?" ) )
				DefaultMaster.RegisterServer( response.Message, response.Log, commandStarted );
			break;
	}
}

// Commands answered later through Ping

var pendingCommands = {};

function commandStarted( res, done )
{
	if ( ajaxFailed( res ) ) return;
	if ( !res.value.Success )
	{
		showMessage( res.value.Message, res.value.Log, false );
		return;
	}
	if ( done && res.value.Message != "" ) pendingCommands[ res.value.Message ] = done;
}

function runCommand( call, done )
{
	return function( res ) { commandStarted( res, done ); };
}

function commandComplete( id )
{
	var done = pendingCommands[ id ];
	delete pendingCommands[ id ];
	if ( done ) done();
}
