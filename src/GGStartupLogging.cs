/*
 * A startup logging service that forwards the user id, app version and log messages to the
 * GGStartupLoggingUI held by GameLoader.Instance. Each call does nothing while that instance is
 * null, and the lifecycle methods are empty.
 */
using BrataRen.Framework.Services;

public class GGStartupLogging : AbstractService, IStartupLogging
{
	public GGStartupLogging() : base( null )
	{

	}

	public void Awake()
	{

	}

	public void Start()
	{
		
	}

	public void Destroy()
	{
		
	}

	public void DisplayUserId( string userid )
	{
		if ( GameLoader.Instance != null )
		{
			GameLoader.Instance.GGStartupLoggingUI.DisplayUserId( userid );
		}
	}

	public void DisplayAppVersion( string version )
	{
		if ( GameLoader.Instance != null )
		{
			GameLoader.Instance.GGStartupLoggingUI.DisplayAppVersion( version );
		}
	}

	public void Log( string message )
	{
		if ( GameLoader.Instance != null )
		{
			GameLoader.Instance.GGStartupLoggingUI.Log( message );
		}
	}
}
