/*
 * Keeps one lasting user holder: the first instance survives scene loads and any later one
 * destroys itself. ReportScore passes the score and song path to CoreData.SetBestScore.
 */
using UnityEngine;

public class CoreUser : MonoBehaviour
{
    public static CoreUser instance;
    public UserInfo user;
    public bool loadedFriend;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    // Sign-in is off in this build: the user stays signed out.
    public void AuthStateChanged()
    {
        user = null;
    }

    public void ReportScore(int score, string songPath)
    {
        CoreData.SetBestScore(score, songPath);
    }
}
