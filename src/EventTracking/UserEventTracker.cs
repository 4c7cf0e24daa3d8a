/*
 * Lazily created singleton that records account, clan and currency milestones as EventData. Every
 * record uses subtype1 "UserData", and all but the currency record use subtype2 "Account" with
 * Value 0, so only the event name tells them apart.
 */
namespace EventTracking
{
    public class UserEventTracker
    {
        UserEventTracker() { }

        static UserEventTracker _instance = null;

        public static UserEventTracker Instance
        {
            get
            {
                // The first access creates the instance, and later accesses return the same one.
                if (_instance == null)
                    _instance = new UserEventTracker();

                return _instance;
            }
        }

        public void TrackCurrencyEarned(int hardCurrency, int softCurrency)
        {
            // Value carries the soft currency amount.
            EventData userData = new EventData("EarnedCurrency", "UserData", "Currency", null, softCurrency);
            userData.TrackEvent();
        }

        public void TrackCreatedGuestAccount()
        {
            EventData account = new EventData("CreatedGuestAccount", "UserData", "Account", null, 0);
            account.TrackEvent();
        }

        public void TrackCreatedSNAccount()
        {
            EventData account = new EventData("CreatedSNAccount", "UserData", "Account", null, 0);
            account.TrackEvent();
        }

        public void TrackFacebookLogin()
        {
            EventData account = new EventData("LoggedInWithFacebook", "UserData", "Account", null, 0);
            account.TrackEvent();
        }

        public void TrackJoinedClan()
        {
            EventData account = new EventData("JoinedClan", "UserData", "Account", null, 0);
            account.TrackEvent();
        }

        public void TrackLeftClan()
        {
            EventData account = new EventData("LeftClan", "UserData", "Account", null, 0);
            account.TrackEvent();
        }

        public void TrackCreatedClan()
        {
            EventData account = new EventData("CreatedClan", "UserData", "Account", null, 0);
            account.TrackEvent();
        }
    }
}
