/*
 * Keeps a persistent singleton and a static status that AnalyticHelper checks before flushing its
 * queued events. Start marks the status FAILED and ends remote config loading. When
 * InitializeFirebase runs, it marks the status READY, takes the database root and auth, subscribes
 * to auth and messaging events, and starts loading remote config, ending the load instead if a
 * step throws.
 */
using System;
using UnityEngine;
using Firebase;
using Firebase.Database;
using Firebase.Auth;
using Facebook.Unity;
using Firebase.Messaging;

public class FirebaseSDK : MonoBehaviour
{
    public enum FirebaseStatus
    {
        INIT,
        READY,
        FAILED
    }

    public static FirebaseSDK instance;
    /// <summary>
    /// Only READY lets queued analytics events and user properties be sent.
    /// </summary>
    public static FirebaseSDK.FirebaseStatus firebaseStatus = FirebaseSDK.FirebaseStatus.INIT;
    public DatabaseReference db;
    public FirebaseAuth auth;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != null)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        firebaseStatus = FirebaseStatus.FAILED;
        
        RemoteCfg.instance.EndLoad();

    }

    protected virtual void InitializeFirebase()
    {
        // Set before the try block, so it stays READY even if a later step throws.
        firebaseStatus = FirebaseStatus.READY;

        try
        {
            db = FirebaseDatabase.DefaultInstance.RootReference;
            auth = FirebaseAuth.DefaultInstance;
            auth.StateChanged += AuthStateChanged;

            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;


            RemoteCfg.instance.LoadRemoteConfig();

        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            RemoteCfg.instance.EndLoad();
        }
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        // Hands the messaging token to AppsFlyer's uninstall tracking.
        AppsFlyer.updateServerUninstallToken(token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        // Reports the message id to Unity Analytics as Notifications_Click.
        AnalyticHelper.FireNotifications(e.Message.MessageId);
    }

    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        CoreUser.instance.AuthStateChanged();
    }
}
