/// <summary>
/// A node of the console menu tree sent to the client.
/// </summary>
public class MenuItem
{
	public string Caption;
	public string Code;
	public string Class;
	public string OnClick;
	public MenuItem[] SubMenu;
	public int Level;

	public string ServerName;
	public int ServerID;
	public int MachineID;
	public string ConfigID;
	public string MachineName;
	public string Thumbnail;
	public string Hint;

	public MenuItem( string Caption, string Code, string Class, string OnClick, MenuItem[] SubMenu )
	{
		this.Caption = Caption;
		this.Code = Code;
		this.Class = Class;
		this.OnClick = OnClick;
		// A null submenu becomes an empty array, so FindByCode can walk any node built here
		// without a null check.
		this.SubMenu = SubMenu == null ? new MenuItem[0] : SubMenu;
	}

	/// <summary>
	/// Searches depth-first, this node before its children in array order, so the first match wins;
	/// it returns null when no node in the tree has the code.
	/// </summary>
	public MenuItem FindByCode( string Code )
	{
		if ( this.Code == Code ) return(this);
		foreach ( MenuItem Item in SubMenu )
		{
			MenuItem Result = Item.FindByCode( Code );
			if ( Result != null ) return(Result);
		}
		return(null);
	}
}
