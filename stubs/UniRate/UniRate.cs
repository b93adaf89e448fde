// Stand-in for the app-rating plugin: the store's rating page can't be had, so a prompt is only
// recorded (when the network is there) for whoever checks. The player's answer, sent by message
// name as the game's own rating dialog sends it, is kept in PlayerPrefs: once rated or declined no
// prompt is counted again until Reset; "remind me" puts the prompt off.
using UnityEngine;

public class UniRate : MonoBehaviour
{
    const string k_rated = "UniRate_Rated";
    const string k_declined = "UniRate_Declined";
    const string k_remindCount = "UniRate_RemindCount";

    static UniRate instance;

    public static UniRate Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("UniRate").AddComponent<UniRate>();
            return instance;
        }
    }

    /// <summary>Prompts shown since the last Reset.</summary>
    public int PromptsShown { get; private set; }

    public bool Rated { get { return PlayerPrefs.GetInt(k_rated) == 1; } }
    public bool Declined { get { return PlayerPrefs.GetInt(k_declined) == 1; } }
    public int RemindRequests { get { return PlayerPrefs.GetInt(k_remindCount); } }

    public void PromptIfNetworkAvailable()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable && !Rated && !Declined) PromptsShown++;
    }

    public void Reset()
    {
        PromptsShown = 0;
        PlayerPrefs.DeleteKey(k_rated);
        PlayerPrefs.DeleteKey(k_declined);
        PlayerPrefs.DeleteKey(k_remindCount);
        PlayerPrefs.Save();
    }

    void UniRateUserWantToRate() { Keep(k_rated, 1); }
    void UniRateUserDeclinedPrompt() { Keep(k_declined, 1); }
    void UniRateUserWantRemind() { Keep(k_remindCount, RemindRequests + 1); }

    static void Keep(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
