/*
 * Shows startup details in three labels. Each label is cleared when the component wakes, and each
 * setter replaces its label's text, so Log keeps only the latest message.
 */
using UnityEngine;

public class GGStartupLoggingUI : MonoBehaviour 
{
	public UILabel UserIdLabel;
	public UILabel VersionLabel;
	public UILabel LogLabel;

	void Awake()
	{
		this.UserIdLabel.text = string.Empty;
		this.VersionLabel.text = string.Empty;
		this.LogLabel.text = string.Empty;
	}

	public void DisplayUserId( string userId )
	{
		this.UserIdLabel.text = userId;
	}

	public void DisplayAppVersion( string versionLabel )
	{
		this.VersionLabel.text = versionLabel;
	}

	public void Log( string message )
	{
		this.LogLabel.text = message;
	}
}
