// Stand-in for Prime31's Facebook plug-in for Android (Facebook, FacebookAndroid, FacebookManager, P31Error,
// HTTPVerb). There is no Facebook app here, so sign-in refuses: no session is valid, login answers through
// loginFailedEvent on a later frame (as the plug-in answers on a device), there is no access token and Graph
// requests call back with an error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public enum HTTPVerb
    {
        GET
    }

    public class P31Error
    {
        public string message { get; set; }
    }

    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;

        internal static void RaiseLoginFailed(P31Error error) { if (loginFailedEvent != null) loginFailedEvent(error); }
    }

    public static class FacebookAndroid
    {
        public static void init(bool printDebugOutput)
        {
        }

        public static bool isSessionValid()
        {
            return false;
        }

        public static void login()
        {
            // The answer comes on a later frame; the game subscribes right after this call.
            new GameObject("FacebookLogin").AddComponent<FacebookLoginAnswer>();
        }

        public static void logout()
        {
        }
    }

    public class Facebook
    {
        internal const string NotSignedIn = "Facebook sign-in is not available on this device";

        private static readonly Facebook _instance = new Facebook();
        public static Facebook instance { get { return _instance; } }

        public string accessToken { get { return null; } }

        public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            completionHandler(NotSignedIn, null);
        }

        public void getFriends(Action<string, object> completionHandler)
        {
            completionHandler(NotSignedIn, null);
        }

        public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
        {
            completionHandler(NotSignedIn, null);
        }
    }

    internal class FacebookLoginAnswer : MonoBehaviour
    {
        private void Update()
        {
            Destroy(gameObject);
            FacebookManager.RaiseLoginFailed(new P31Error { message = Facebook.NotSignedIn });
        }
    }
}
