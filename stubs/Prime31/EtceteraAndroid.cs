// Stand-in for Prime31's Etcetera plug-in for Android (local notifications only): scheduling records the
// notification under a new id and cancelling removes it; nothing is shown.
using System.Collections.Generic;

namespace Prime31
{
    /// <summary>
    /// Holds the settings of one local notification. Ids start at 1 and grow by one per schedule,
    /// and a cancelled id is never handed out again.
    /// </summary>
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public string extraData;
        public string smallIcon;
        public string largeIcon;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        private static readonly Dictionary<int, AndroidNotificationConfiguration> _scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
        private static int _lastId;

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            _scheduled[++_lastId] = config;
            return _lastId;
        }

        public static void cancelNotification(int notificationId)
        {
            _scheduled.Remove(notificationId);
        }
    }
}
