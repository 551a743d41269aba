/*
 * Schedules Android local notifications through the SimpleAndroidNotifications plugin. TestNotify
 * passes its arguments to SetNotify, which sends one notification titled with the app's product
 * name after the given number of seconds, with fixed sound, light, vibration and icon settings.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

public class LocalNotificationMgr {
    private bool isNotificationOn = true;
    public bool IsNotificationOn {
        get {
            return isNotificationOn;
        }
        set {
            isNotificationOn = value;
        }
    }

    public static LocalNotificationMgr Instance = new LocalNotificationMgr();

    public LocalNotificationMgr() {

    }

    public void Init() {

    }

    public void TestNotify(int delaySecs, string content) {
        SetNotify(delaySecs, content);
    }

    private void SetNotify(int delaySecs, string desc)
    {
        var notificationParams = new NotificationParams
        {
                Id = UnityEngine.Random.Range(0, int.MaxValue),
                Delay = TimeSpan.FromSeconds(delaySecs),
                Title = Application.productName,
                Message = desc,
                Ticker = "Ticker",
                Sound = true,
                Vibrate = false,
                Light = true,
                SmallIcon = NotificationIcon.Heart,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
        };
        NotificationManager.SendCustom(notificationParams);
    }

}
