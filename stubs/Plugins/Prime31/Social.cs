// Stand-in for Prime31's Facebook and Twitter plug-ins (namespace Prime31) and its P31Error / Utils. Services with
// no account: log-in (and any dialog) ends on the next frame in the failed event, the session is never valid,
// there is no access token and no logged-in user.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
    public class P31Error
    {
        public string message;
        public P31Error(string message) { this.message = message; }
        public override string ToString() { return message; }
    }

    public static class Utils
    {
        // Logs the object as indented JSON.
        public static void logObject(object obj)
        {
            string s;
            try { s = JsonConvert.SerializeObject(obj, Formatting.Indented); } catch (Exception e) { s = obj + " (" + e.Message + ")"; }
            Debug.Log(s);
        }
    }

    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action reauthorizationSucceededEvent;
        public static event Action<P31Error> reauthorizationFailedEvent;
        public static event Action<string> dialogCompletedWithUrlEvent;
        public static event Action<P31Error> dialogFailedEvent;
        public static event Action<object> graphRequestCompletedEvent;
        public static event Action<P31Error> graphRequestFailedEvent;

        internal static void OnLoginFailed(P31Error e) { if (loginFailedEvent != null) loginFailedEvent(e); }
        internal static void OnDialogFailed(P31Error e) { if (dialogFailedEvent != null) dialogFailedEvent(e); }
    }

    public static class FacebookAndroid
    {
        /// <summary>
        /// Fixed answers here: the session is never valid and the token is empty, whereas Prime31's
        /// plug-in reports the live Facebook session.
        /// </summary>
        public static bool isSessionValid() { return false; }
        public static string getAccessToken() { return string.Empty; }

        public static void showDialog(string dialogType, Dictionary<string, string> parameters)
        {
            PluginRunner.Later(() => FacebookManager.OnDialogFailed(new P31Error("no account: not logged in to Facebook")));
        }
    }

    public static class FacebookCombo
    {
        public static void init() { }
        public static void login() { PluginRunner.Later(() => FacebookManager.OnLoginFailed(new P31Error("no account: Facebook login unavailable"))); }
        public static void logout() { }
    }

    public static class TwitterManager
    {
        public static event Action<string> loginSucceededEvent;
        public static event Action<string> loginFailedEvent;
        public static event Action<object> requestDidFinishEvent;
        public static event Action<string> requestDidFailEvent;

        internal static void OnLoginFailed(string e) { if (loginFailedEvent != null) loginFailedEvent(e); }
    }

    public static class TwitterCombo
    {
        /// <summary>
        /// The key and secret are ignored and logout does nothing here, whereas the real plug-in
        /// sets up and ends a Twitter session with them.
        /// </summary>
        public static void init(string key, string secret) { }
        public static void showLoginDialog() { PluginRunner.Later(() => TwitterManager.OnLoginFailed("no account: Twitter login unavailable")); }
        public static string loggedInUsername() { return null; }
        public static void logout() { }
    }
}
