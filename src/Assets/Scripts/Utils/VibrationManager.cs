using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Runs the phone's vibrator through Android's Java side, reached as Unity reaches it.
    /// </summary>
    public class VibrationManager
    {
        public static readonly VibrationManager INSTANCE = new VibrationManager();

        /// <summary>The vibration type is the time the vibrator runs, in milliseconds.</summary>
        public void PlayVibration(int vibrationType)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject vibrator = activity.Call<AndroidJavaObject>("getSystemService", "vibrator");
            vibrator.Call("vibrate", (long)vibrationType);
        }
    }
}
