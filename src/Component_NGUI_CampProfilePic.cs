/*
 * Shows one selectable profile portrait, drawn through an NGUI texture when one is assigned and
 * otherwise through a sprite renderer. Init first looks the name up among bundled Resources; if
 * nothing is found it sets a flag so that Update starts a WWW download coroutine once the object
 * is active. A click highlights the portrait and reports its name or URL to the callback given to
 * Init.
 */
using System;
using System.Collections;
using UnityEngine;

public class Component_NGUI_CampProfilePic : MonoBehaviour
{
    public SpriteRenderer SpriteRenderer;
    public UITexture ProfilePicture;
    public GameObject Highlight;
    public GameObject FbFrame;

    private Action<string> _onProfilePicClicked;
    private string _pictureUrl;
    private bool _waitingToLoadPicture;

    public void Init(string pictureUrl, Action<string> OnProfilePicClicked = null)
    {
        if (string.IsNullOrEmpty(pictureUrl))
        {
            pictureUrl = "Profile_picture_9";
        }

        _onProfilePicClicked = OnProfilePicClicked;
        _pictureUrl = pictureUrl;

        // The string is tried as a Resources path first, so bundled names such as the default load
        // without a network request.
        Texture tempTexture = (Texture) Resources.Load(pictureUrl);
        if (tempTexture != null)
        {
            if (ProfilePicture != null)
            {
                ProfilePicture.mainTexture = tempTexture;
            }
            else
            {
                // Pixels-per-unit is twice the width, so the sprite is always half a world unit
                // wide: a 128-pixel texture gets 256 ppu.
                SpriteRenderer.sprite = Sprite.Create(tempTexture as Texture2D, new Rect(0, 0, tempTexture.width, tempTexture.height), new Vector2(0.5f, 0.5f), tempTexture.width/0.5f);
            }
        }
        else
        {
            _waitingToLoadPicture = true;
        }

        if (FbFrame != null)
        {
            // The frame is shown only for pictures that had to be downloaded rather than loaded
            // from Resources.
            FbFrame.SetActive(tempTexture == null);
        }
    }

    void Update()
    {
        // Coroutines cannot start on an inactive GameObject, so the download waits here until the
        // object is active; clearing the flag first keeps it to one start.
        if (_waitingToLoadPicture && gameObject.activeSelf)
        {
            _waitingToLoadPicture = false;
            StartCoroutine(LoadProfileTexture(_pictureUrl));
        }
    }

    private IEnumerator LoadProfileTexture(string pictureUrl)
    {
        using (WWW www = new WWW(pictureUrl))
        {
            yield return www;

            if (ProfilePicture != null)
            {
                ProfilePicture.mainTexture = www.texture;
            }
            else
            {
                Texture2D spriteTexture = www.texture;
                SpriteRenderer.sprite = Sprite.Create(spriteTexture, new Rect(0, 0, spriteTexture.width, spriteTexture.height), new Vector2(0.5f, 0.5f), spriteTexture.width / 0.5f);
            }
        }
    }

    public void SetIsActive(bool isActive)
    {
        Highlight.SetActive(isActive);
    }

    public void OnPictureClicked()
    {
        // Without a callback the click does nothing, not even highlight itself.
        if (_onProfilePicClicked != null)
        {
            SetIsActive(true);
            _onProfilePicClicked(_pictureUrl);
        }
    }
}
