/*
 * Holds the logging level, which starts at 5 until it is configured.
 */
namespace Hyper.TallaVel
{
internal class LogSettings
{
	public int Level;
	
	public LogSettings()
	{
		Level = 5;
	}
}

}
