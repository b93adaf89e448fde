/*
 * Builds up to three profile-picture frames for a friend map node, stacked 8 units apart, and
 * toggles them on tap. In the spread layout, frame i moves a further i * expandedDistance to the
 * right. Init must run before any tap, because the other methods index profilePics up to
 * _friendCount.
 */
using UnityEngine;

public class Component_NGUI_FriendNode : MonoBehaviour
{
	public GameObject framePrefab;
	public bool enableNGUIInput;
	public float collapsedDistance = 8f;
	public float expandedDistance = 35f;

	public Component_NGUI_CampProfilePic[] profilePics;		
	int _friendCount;
	bool _isExpanded;

	public void Init(string[] urls)
	{
		// URLs past three are dropped, and an empty array yields no frames.
		_friendCount = Mathf.Min(urls.Length, 3);
		profilePics = new Component_NGUI_CampProfilePic[_friendCount];

		for (int i = 0; i < _friendCount; i++) 
		{
			profilePics[i] = Instantiate(framePrefab).GetComponent<Component_NGUI_CampProfilePic>();
			profilePics[i].transform.SetParent(transform);
			profilePics[i].transform.localPosition = GetLocalPicturePositionAtIndex(i);
			profilePics[i].transform.localScale = Vector3.one;
			profilePics[i].Init(urls[i], null);
				
			UISprite frameSprite = profilePics[i].GetComponent<UISprite>();
			if (frameSprite != null) 
			{
				// With NGUI depths, frame 0 is 0 and its picture -1, while frame 1 is -2 and its
				// picture -3. Each frame covers its own picture, and earlier entries draw over
				// later ones.
				frameSprite.depth = - i * 2;
				profilePics[i].ProfilePicture.depth = - i * 2 - 1;
			} 
			else {
				profilePics[i].GetComponent<SpriteRenderer>().sortingOrder = - i * 2;
				profilePics[i].SpriteRenderer.sortingOrder = - i * 2 - 1;
			}
		}
	}

	public void OnNodeTapped()
	{
		// A single friend has nothing to spread out.
		if (_friendCount == 1)
		{
			return;
		}

		if (_isExpanded) 
		{
			CollapsePictures();
		}
		else 
		{
			ExpandPictures();
		}
		_isExpanded = !_isExpanded;

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_MapToggleGroupExpand, 1f);
	}

	void ExpandPictures()
	{
		for (int i = 0; i < _friendCount; i++) 
		{
			// With the defaults, index 2 goes to 16 + 70 = 86.
			Vector3 pos = GetLocalPicturePositionAtIndex(i) + new Vector3(i * expandedDistance, 0, 0);
			LeanTween.moveLocal(profilePics[i].gameObject, pos, 0.3f).setEase(LeanTweenType.easeOutBack);
		}
	}

	void CollapsePictures()
	{
		for (int i = 0; i < _friendCount; i++) 
		{
			Vector3 pos = GetLocalPicturePositionAtIndex(i);
			LeanTween.moveLocal(profilePics[i].gameObject, pos, 0.3f).setEase(LeanTweenType.easeOutBack);
		}
	}

	Vector3 GetLocalPicturePositionAtIndex(int i)
	{
		return new Vector3(collapsedDistance * i, 0, 0);
	}
}
