/*
 * Holds one analytics record: an event name, up to three subtypes and an integer value. The name
 * and the first subtype fall back to fixed defaults when they are empty.
 */
namespace EventTracking
{
    public class EventData
    {
        const string DEFAULT_ST1 = "Default";
        const string DEFAULT_EVENT_NAME = "DefaultTest";

        string _subtype1 = string.Empty;
        string _eventName = string.Empty;

        public EventData()
        { }

        /// <summary>
        /// The optional subtypes default to empty strings, and Value defaults to 0.
        /// </summary>
        public EventData(string eventName, string subtype1, string subtype2 = "", string subtype3 = "", int value = 0)
        {
            EventName = eventName;
            Subtype1 = subtype1;
            Subtype2 = subtype2;
            Subtype3 = subtype3;
            Value = value;
        }

        public int Value { get ; set; }
        public string Subtype2 { get; set; }
        public string Subtype3 { get; set; }
        /// <summary>
        /// A null or empty value reads back as "Default" and logs a warning on every read. Subtype2
        /// and Subtype3 have no fallback and may stay null.
        /// </summary>
        public string Subtype1
        {
            get
            {
                if(!ObmeLorStringUtils.IsNullOrEmpty(_subtype1))
                    return _subtype1;

                UnityEngine.Debug.LogWarning("No Subtype1 provided for Upsight Event!  Will be logged as Default");
                return DEFAULT_ST1;
            }
            set { _subtype1 = value; }
        }
        public string EventName
        {
            // Follows the same rule as Subtype1, with "DefaultTest" as the fallback.
            get
            {
                if (!ObmeLorStringUtils.IsNullOrEmpty(_eventName))
                    return _eventName;

                UnityEngine.Debug.LogWarning("No Event Name provided for Upsight Event!  Will be logged as DefaultTest");
                return DEFAULT_EVENT_NAME;
            }
            set { _eventName = value; }
        }

        public void TrackEvent()
        {

        }
    }
}
