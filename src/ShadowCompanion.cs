/*
 * Shows or hides its own game object on request.
 */
using UnityEngine;

public class ShadowCompanion : MonoBehaviour
{
	void Start()
	{
	}

	public void TurnOffShadow()
	{
		this.gameObject.SetActive(false);
	}
	
	public void TurnOnShadow()
	{
		this.gameObject.SetActive(true);
	}
}
