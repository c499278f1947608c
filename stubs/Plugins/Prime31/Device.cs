// Stand-in for Prime31's Etcetera (Android) and Google Cloud Messaging plug-ins (global namespace as the game calls
// them), as a device without these services: photo pickers end cancelled on the next frame, nothing is saved to a
// gallery, web views/movies/mail print what they would open, GCM registration ends in its failed event.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
    public enum ScalingMode { None, AspectFit, Fill, AspectFill }

    public static void promptForPictureFromAlbum(string name) { PluginRunner.Later(EtceteraAndroidManager.OnAlbumChooserCancelled); }
    public static void promptToTakePhoto(string name) { PluginRunner.Later(EtceteraAndroidManager.OnPhotoChooserCancelled); }

    public static bool saveImageToGallery(string pathToPhoto, string title)
    {
        Debug.Log("EtceteraAndroid: no gallery to save " + pathToPhoto);
        return false;
    }

    public static void showWebView(string url) { Debug.Log("EtceteraAndroid.showWebView: " + url); }

    public static void playMovie(string url, uint bgColor, bool showControls, ScalingMode scalingMode, bool closeOnTouch)
    {
        Debug.Log("EtceteraAndroid.playMovie: " + url);
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        Debug.Log("EtceteraAndroid.showEmailComposer: to " + toAddress + ", subject " + subject);
    }
}

public static class EtceteraAndroidManager
{
    public static event Action albumChooserCancelledEvent;
    public static event Action photoChooserCancelledEvent;
    public static event Action<string> albumChooserSucceededEvent;
    public static event Action<string> photoChooserSucceededEvent;

    internal static void OnAlbumChooserCancelled() { if (albumChooserCancelledEvent != null) albumChooserCancelledEvent(); }
    internal static void OnPhotoChooserCancelled() { if (photoChooserCancelledEvent != null) photoChooserCancelledEvent(); }
}

public static class GoogleCloudMessaging
{
    public static void register(string gcmSenderId)
    {
        PluginRunner.Later(() => GoogleCloudMessagingManager.OnRegistrationFailed("SERVICE_NOT_AVAILABLE"));
    }
}

public static class GoogleCloudMessagingManager
{
    public static event Action<string> registrationSucceededEvent;
    public static event Action<string> registrationFailedEvent;

    internal static void OnRegistrationFailed(string error) { if (registrationFailedEvent != null) registrationFailedEvent(error); }
}
