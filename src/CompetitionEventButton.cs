/*
 * Holds four public UI references and logs an error when it wakes.
 */
using UnityEngine;

public class CompetitionEventButton : MonoBehaviour
{
	public UILabel Label = null;
	public GameObject Rays = null;
	public UISprite TimerBackground = null;
	public UILabel LivesLeftLabel;
	
	void Awake()
	{
		Debug.LogError( "Competition events are deprecated!" );
	}
}
