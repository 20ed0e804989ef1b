using System;
using System.Globalization;



using UnityEngine;

using Assets.SimpleAndroidNotifications;



public class LocalNotificationHandler : MonoBehaviour {

    public GameObject ComeBack;

    // Use this for initialization

    void Start () {

        // Counts game launches; the first launch is the value 1.
        PlayerPrefs.SetInt ("GameNo_New", PlayerPrefs.GetInt ("GameNo_New", 0) + 1);

        DateTime nextGiftTime;

        // A missing key falls back to a far-future date, so on first launch the gift is not yet
        // due; a failed parse leaves DateTime.MinValue, which makes it due. The invariant culture
        // reads the default and the stored time alike on every device.
        DateTime.TryParse (PlayerPrefs.GetString ("NextGift_DateTime", "3/12/2217 10:17:03 PM"), CultureInfo.InvariantCulture, DateTimeStyles.None, out nextGiftTime);

        if (DateTime.Now > nextGiftTime) {

            ComeBack.SetActive (true);

            SetNotificationAlarm ();

        } else {

            // On the very first launch, sets Unlockable_0 and schedules the first reminder.
            if (PlayerPrefs.GetInt ("GameNo_New", 0) == 1) {

                PlayerPrefs.SetInt ("Unlockable_0", 2);

                SetNotificationAlarm ();

            }

        }

    }







    public void SetNotificationAlarm()

    {

        sendNotificationFinal ();

        // Stores the next gift time 23 hours ahead, matching the notification delay; stored with
        // the invariant culture's format.
        DateTime nextGiftTime = DateTime.Now + TimeSpan.FromHours (23);

        PlayerPrefs.SetString ("NextGift_DateTime", nextGiftTime.ToString (CultureInfo.InvariantCulture));

    }

    void sendNotificationFinal(){

        // Clears earlier reminders so only one pending gift notification exists.
        NotificationManager.CancelAll ();

        bool sound = PlayerPrefs.GetInt ("Notif_Sound", 1) == 1;

        bool vib = PlayerPrefs.GetInt ("Notif_Vib", 1) == 1;

        bool notifEnabled = PlayerPrefs.GetInt ("Notif_Enabled", 1) == 1;

        var notificationParams = new NotificationParams

            {

                Id = UnityEngine.Random.Range(0, int.MaxValue),

                Delay = TimeSpan.FromHours(23),

                Title = "Free Daily Gift  30 $",

                Message = "play and recive your daily gift  : )",

                Ticker = "Free Gift - Horde",

                Sound = sound,

                Vibrate = vib,

                Light = true,

                SmallIcon = NotificationIcon.Star,

                SmallIconColor = new Color(0, 0.5f, 0),

                LargeIcon = "app_icon"

            };

        // Notif_Enabled gates sending entirely; sound and vibration flags only shape the
        // notification.
        if (notifEnabled)

        {

            NotificationManager.SendCustom (notificationParams); 

        }

    }

}
