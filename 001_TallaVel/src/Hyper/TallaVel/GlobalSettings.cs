/*
 * Plain holder for paths, the auto-update flag and login credentials.
 */
namespace Hyper.TallaVel
{
public class GlobalSettings
{
	public string ISOPath;
	public string LibPath;
	public bool AutoUpdate;
	public string Login;
	public string Domain;
	public string Password;

	public GlobalSettings()
	{
	}
}

}
