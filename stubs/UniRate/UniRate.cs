// Stand-in for the app-rating plugin: the store's rating page can't be had, so a prompt is only
// recorded (when the network is there) for whoever checks.
using UnityEngine;

public class UniRate : MonoBehaviour
{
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

    public void PromptIfNetworkAvailable()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable) PromptsShown++;
    }

    public void Reset()
    {
        PromptsShown = 0;
    }
}
