// Stands in for UTNotifications (Universal Tools local notifications). The device's notification list is
// Manager.Instance.scheduled (kept on a DontDestroyOnLoad object, so Engine.Reset starts a new one); the host or
// a test plays the user tapping a notification with Manager.Instance.NotificationClicked(id).
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ScheduledNotification
    {
        public int id;
        public string text;
        public int triggerInSeconds;
        public int intervalSeconds;     // 0: once
    }

    public class ReceivedNotification
    {
        public readonly int id;

        public ReceivedNotification(int id)
        {
            this.id = id;
        }
    }

    public class Manager : MonoBehaviour
    {
        public delegate void OnNotificationClickHandler(ReceivedNotification notification);

        public event OnNotificationClickHandler OnNotificationClicked;

        public List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        static Manager instance;

        public static Manager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("UTNotificationsManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Manager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Every argument is ignored and true is always returned; nothing is registered with the
        /// device.
        /// </summary>
        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Debug.Log("UTNotifications.Initialize");
            return true;
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
            Debug.Log("UTNotifications.CancelAllNotifications");
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            ScheduleNotificationRepeating(triggerInSeconds, 0, title, text, id);
        }

        /// <summary>
        /// The entry is only recorded and logged, so nothing is ever shown on the device when its
        /// time comes.
        /// </summary>
        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id)
        {
            scheduled.RemoveAll(n => n.id == id);
            scheduled.Add(new ScheduledNotification { id = id, text = text, triggerInSeconds = firstTriggerInSeconds, intervalSeconds = intervalSeconds });
            Debug.Log("UTNotifications: notification " + id + " in " + firstTriggerInSeconds + "s every " + intervalSeconds + "s: " + title + ": " + text);
        }

        // The user taps notification id.
        public void NotificationClicked(int id)
        {
            Debug.Log("UTNotifications: notification " + id + " clicked");
            if (OnNotificationClicked != null)
                OnNotificationClicked(new ReceivedNotification(id));
        }
    }

    public static class TimeUtils
    {
        public static int DaysToSeconds(int days)
        {
            return days * 24 * 60 * 60;
        }
    }
}
