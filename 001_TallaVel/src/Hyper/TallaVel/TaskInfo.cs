/*
 * Describes a task on a machine identified by server, machine name and ConfigID, with its
 * description, percentage done, completion flag and target state; the constructor only copies its
 * arguments.
 */
namespace Hyper.TallaVel
{
/// <summary>
/// Summary description for TaskInfo.
/// </summary>
public class TaskInfo
{
	public string ServerName; 
	public string MachineName; 
	public string ConfigID;
	public string Description;
	public int Percentage;
	public bool Complete;
	public string TargetState;

	public TaskInfo( string ServerName, string MachineName, string ConfigID, string Description, int Percentage, bool Complete, string TargetState )
	{
		this.ServerName = ServerName;
		this.MachineName = MachineName;
		this.ConfigID = ConfigID;
		this.Description = Description;
		this.Percentage = Percentage;
		this.Complete = Complete;
		this.TargetState = TargetState;
	}

}

}
