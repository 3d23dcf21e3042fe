/*
 * Holds a named group of virtual machines. The ID and name constructor fills the list through
 * LoadMachines, while the copy constructor builds its list from new per-machine copies and never
 * loads.
 */
using System;

namespace Hyper.TallaVel
{
/// <summary>
/// A named group of virtual machines (VM View).
/// </summary>
public class BusinessView
{
	public int BusinessViewID;
	public string Name;
	public VirtualMachineList Machines;

	public BusinessView( int BusinessViewID, string Name )
	{
		this.BusinessViewID = BusinessViewID;
		this.Name = Name;

		Machines = new VirtualMachineList();
		LoadMachines();
	}

	public BusinessView( BusinessView Original )
	{
		this.BusinessViewID = Original.BusinessViewID;
		this.Name = Original.Name;

		// The list is new, so adding or removing machines here leaves the list of Original
		// unchanged.
		Machines = new VirtualMachineList();
		foreach (VirtualMachine Machine in Original.Machines)
		{
			Machines.Add( new VirtualMachine( Machine ) );
		}
	}

	public void LoadMachines()
	{
		Machines.LoadByBusinessView( this );
	}
}

}
