/*
 * Keeps the in-memory list of business views, loaded from the BusinessView table in name order,
 * and finds views by name or ID. Load and Delete take the lock on Data.Servers, the same object
 * the machine lists lock, so the list and the table change together. When a server's machines are
 * reloaded, UpdateByServer makes each view that holds one of that server's machines reload its own
 * machine set.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

using Microsoft.VirtualServer.Interop;
using Hyper;

namespace Hyper.TallaVel
{
public class BusinessViewSettings
{
	public int ViewID;
	public string Name;
	public string Machines; // list of id, separated by ,
	public BusinessViewSettings( int ViewID, string Name, string Machines )
	{
		this.ViewID = ViewID;
		this.Name = Name;
		this.Machines = Machines;
		}
	}

public class BusinessViewList : System.Collections.ArrayList
{
	public BusinessViewList()
	{
	}

	/// <summary>
	/// Builds a new BusinessView from each view of the original, so the two lists do not share
	/// their storage.
	/// </summary>
	public BusinessViewList( BusinessViewList Original )
	{
      foreach (BusinessView View in Original)
      {
         this.Add(new BusinessView(View));
      }
	}
	
	new public BusinessView this[int index]
	{	
		get { return (BusinessView) base[ index ]; }
		set { base[ index ] = value; }
	}
	
	/// <summary>
	/// Matches names ignoring case and returns the first hit, or null when none matches.
	/// </summary>
	public BusinessView this[string name]
	{	
		get 
		{ 
			int i;
			BusinessView view;
			
			for( i = 0; i < Count; i++ )
			{
				view = this[ i ];
				if (view.Name.Equals( name, StringComparison.OrdinalIgnoreCase ))
					return view;
			}
			return null;
		}
	}

	public BusinessView GetByID( int BusinessViewID )
	{
		int i;
		BusinessView view;
			
		for( i = 0; i < Count; i++ )
		{
			view = this[ i ];
			if (view.BusinessViewID == BusinessViewID)
				return view;
		}
		return null;
	}

	public void Load()
	{
		lock (Data.Servers)
		{
			Query Query = Database.GetQuery("select * from BusinessView order by Name");

			this.Clear();
			foreach (DataRow Row in Query.Table.Rows)
			{
				this.Add(new BusinessView(Convert.ToInt32(Row["BusinessViewID"]), Row["Name"].ToString()));
			}
		}
	}

	public void Delete(string BusinessViewName)
	{
		lock (Data.Servers)
		{
			BusinessView View;

			View = this[ BusinessViewName ];
			if (View != null)
			{
				// The row is deleted before the view leaves the list; a name with no match does
				// nothing.
				Database.Execute( "delete from BusinessView where BusinessViewID = " + View.BusinessViewID );
				Remove( View );
			}
		}
	}

	internal void UpdateByServer( VirtualServer Server )
	{
		Log.Add( "update views by server " + Server.Name );

		foreach (BusinessView View in this)
		{
			bool bContain = false;
			foreach (VirtualMachine Machine in View.Machines)
			{
				if (Machine.Server.ServerID == Server.ServerID)
				{
					bContain = true;
					break;
				}
			}
			if (bContain)
				View.LoadMachines();
		}
	}
}

}
