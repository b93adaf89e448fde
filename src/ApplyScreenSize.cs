using System.Collections;
using UnityEngine;

// some NGUI objects need "infinite" rect for content clipping
// the rect is used at sorting stage for filtering, what doesn't get into screen

public class ApplyScreenSize : MonoBehaviour
{
	private int _uiRootManualHeight;

   	/// <summary>
   	/// Reads the reference height from the UIRoot once per enable; a later change to manualHeight
   	/// is not seen until re-enabled.
   	/// </summary>
   	void OnEnable()
	{
		UIRoot root = Singleton<UIPanelManager>.Instance.GetComponent<UIRoot>();
		if( root != null )
		{
			_uiRootManualHeight = root.manualHeight;
		}
		else
		{
			_uiRootManualHeight = 1440;
			Debug.LogError("UIRootNotFound. Applying default presumed content height");
		}
		
   		StartCoroutine(ApplyRect());
    }
    
	/// <summary>
	/// Re-applies the rect every second so screen resizes and rotations are picked up. Example:
	/// 1440 manual height on 1080x1920 gives scale 0.75 and a 1620x2880 rect.
	/// </summary>
	IEnumerator ApplyRect()
	{
		while(true)
		{
			float scale = _uiRootManualHeight / NGUITools.screenSize.y;
	        float halfWidth = Mathf.Ceil(NGUITools.screenSize.x * scale / 2f);
	        float halfHeight = Mathf.Ceil(NGUITools.screenSize.y * scale / 2f);
	 
			UIWidget widget = this.GetComponent<UIWidget>();
			if( widget != null )
			{
	        	widget.SetRect(-halfWidth, -halfHeight, 2f * halfWidth, 2f * halfHeight);
			}
			yield return new WaitForSeconds(1f);
		}
    }

    /// <summary>
    /// Ends the polling loop; OnEnable starts a fresh one.
    /// </summary>
    void OnDisable()
    {
    	StopAllCoroutines();
    }
}
