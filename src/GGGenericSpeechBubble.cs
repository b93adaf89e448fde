/*
 * Sets a bubble's sprite name and label texts.
 */
using UnityEngine;

public class GGGenericSpeechBubble : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel textLabel;
    public UILabel infoLabel;

    public void SetInfo(string iconName, string text, string info)
    {
        iconSprite.spriteName = iconName;

        textLabel.text = text;

        // The info label is shown only when info is non-empty.
        infoLabel.gameObject.SetActive(!string.IsNullOrEmpty(info));
        infoLabel.text = info;
    }
}
