// Stand-ins for the Unity plug-ins the scripts use: EasyTouch (touch gestures), DOTween,
// JPush (push service) and Simple Android Notifications (a device). Called members only.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 deltaPosition;
    }

    /// <summary>Drag gestures, raised by the player's "drag" of the map.</summary>
    public static class EasyTouch
    {
        public delegate void DragHandler(Gesture gesture);
        public static event DragHandler On_DragStart;
        public static event DragHandler On_Drag;
        public static event DragHandler On_DragEnd;
        public static bool Enabled { get; private set; } = true;
        static int touchCount;

        public static void SetEnabled(bool enable) { Enabled = enable; }
        public static int GetTouchCount() { return touchCount; }

        /// <summary>One finger dragged by delta; nothing happens while gestures are disabled.</summary>
        public static void Drag(Vector2 delta)
        {
            if (!Enabled) return;
            touchCount = 1;
            Gesture g = new Gesture();
            On_DragStart?.Invoke(g);
            g.deltaPosition = delta;
            On_Drag?.Invoke(g);
            g.deltaPosition = Vector2.zero;
            On_DragEnd?.Invoke(g);
            touchCount = 0;
        }
    }
}

namespace DG.Tweening
{
    /// <summary>Tweening library: the scripts import it and call nothing.</summary>
    public static class DOTween { }
}

namespace JPush
{
    /// <summary>Push service: keeps the alias the device registered under.</summary>
    public static class JPushBinding
    {
        public static string Alias { get; private set; }

        public static void SetAlias(int sequence, string alias)
        {
            Alias = alias;
            Debug.Log("JPush alias: " + alias);
        }
    }
}

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Heart, Star }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title, Message, Ticker, LargeIcon;
        public bool Sound, Vibrate, Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
    }

    /// <summary>The device's notification tray: keeps each notification sent, with when it is due.</summary>
    public static class NotificationManager
    {
        public static readonly List<NotificationParams> Sent = new List<NotificationParams>();

        /// <summary>
        /// This only records the notification; the plugin schedules a real one on Android.
        /// </summary>
        public static void SendCustom(NotificationParams p)
        {
            Sent.Add(p);
            Debug.Log(string.Format("notification in {0}s: {1} {2}", p.Delay.TotalSeconds, p.Title, p.Message));
        }
    }
}
