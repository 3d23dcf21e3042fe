/*
 * Carries the server, machine name, memory, disk and network settings together.
 */
using System;

namespace Hyper.TallaVel
{
public class CreateMachineStruct
{
	public string ServerName;
	public string MachineName;
	public int Memory;
	public int DiskSize;
	public string DiskBus;
	public string NetworkAdapter;
}

}
