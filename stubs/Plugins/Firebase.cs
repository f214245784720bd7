// Stands in for the Firebase Unity SDK (legacy API: Analytics, Auth, Database, InstanceId, Messaging,
// static RemoteConfig). Firebase is never set up here: the stand-in logs what it is asked, answers
// "not initialised" to token and fetch requests, and nobody is signed in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string name;
        internal string value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public override string ToString()
        {
            return name + "=" + value;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("FirebaseAnalytics.LogEvent " + name + " " + string.Join(", ", (object[])parameters));
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("FirebaseAnalytics.SetUserProperty " + name + "=" + property);
        }
    }
}

namespace Firebase.Auth
{
    // Nobody signs in, so StateChanged never fires.
    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public event EventHandler StateChanged;
    }
}

namespace Firebase.Database
{
    public class DatabaseReference
    {
    }

    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference RootReference { get; } = new DatabaseReference();
    }
}

namespace Firebase.InstanceId
{
    public sealed class FirebaseInstanceId
    {
        public static FirebaseInstanceId DefaultInstance { get; } = new FirebaseInstanceId();

        /// <summary>
        /// Always returns a faulted task (InvalidOperationException) here, where the Firebase SDK
        /// completes with the device's token once the app is set up.
        /// </summary>
        public Task<string> GetTokenAsync()
        {
            Debug.Log("FirebaseInstanceId.GetTokenAsync: Firebase is not initialised");
            return Task.FromException<string>(new InvalidOperationException("Firebase is not initialised"));
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public string MessageId { get; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
    }

    // No messaging service: neither event is raised.
    public static class FirebaseMessaging
    {
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Throttled,
        Error
    }

    public sealed class ConfigInfo
    {
        public DateTime FetchTime { get; internal set; }
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; }
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
        /// <summary>
        /// Both getters parse StringValue, so the "" that GetValue gives throws FormatException
        /// here, where the SDK gives 0 for a key with no value.
        /// </summary>
        public double DoubleValue { get { return Convert.ToDouble(StringValue, CultureInfo.InvariantCulture); } }
        public long LongValue { get { return Convert.ToInt64(StringValue, CultureInfo.InvariantCulture); } }
    }

    // Nothing is ever fetched: every fetch fails, no key is known and every value is "".
    public static class FirebaseRemoteConfig
    {
        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static IEnumerable<string> Keys { get { return new string[0]; } }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Debug.Log("FirebaseRemoteConfig.FetchAsync: Firebase is not initialised");
            Info = new ConfigInfo { FetchTime = DateTime.Now, LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
            return Task.FromException(new InvalidOperationException("Firebase is not initialised"));
        }

        /// <summary>
        /// Always false here; the SDK returns true when it makes fetched values active.
        /// </summary>
        public static bool ActivateFetched()
        {
            return false;
        }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue { StringValue = "" };
        }
    }
}
