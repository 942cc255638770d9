/*
 * Checks sound, vibration and platform hooks through the stubs. Each test plays a level, drives
 * SoundCenter or a command, and looks in the captured log for the Java calls and service messages
 * the stubs write. Tests that change the static SystemInfo.deviceModel restore the stub's default
 * in finally.
 */
using UnityEngine;
using Xunit;

public class DeviceTests : SceneTest
{
    [Fact]
    public void SoundPlaysItsClipAndVibratesAfterTheDelayOfAnLgPhone()
    {
        SystemInfo.deviceModel = "LG-H870";
        try {
            Play("R");
            SoundCenter.Instance.PlaySound("cube", pitch: 1.1f);
            AudioSource source = SoundCenter.Instance.GetComponent<AudioSource>();
            Assert.Equal("cube", source.clip.name);
            Assert.Equal(1.1f, source.pitch);
            Assert.True(source.isPlaying);
            // On this LG model the vibration for "cube" comes after more than 0.25 s but within
            // 0.35 s, with a length of 18.
            Frames(0.25f);
            Assert.DoesNotContain("vibrate(", log.ToString());
            Frames(0.1f);
            Assert.Contains("getSystemService(vibrator).vibrate(18)", log.ToString());
        } finally {
            SystemInfo.deviceModel = "Stand-in device";
        }
    }

    [Fact]
    public void SamsungAndOtherPhonesShareATableAndAnUnlistedSoundDoesNotVibrate()
    {
        SystemInfo.deviceModel = "samsung SM-G960F";
        try {
            Play("R");
            // No vibration follows an unlisted sound within half a second. On the Samsung model,
            // "cube" vibrates 26 within 0.12 s.
            SoundCenter.Instance.PlaySound("unlisted");
            Frames(0.5f);
            Assert.DoesNotContain("vibrate(", log.ToString());
            SoundCenter.Instance.PlaySound("cube");
            Frames(0.12f);
            Assert.Contains("vibrate(26)", log.ToString());
        } finally {
            SystemInfo.deviceModel = "Stand-in device";
        }
    }

    [Fact]
    public void GameCenterButtonHidesAtStartAndItsEventOpensTheLeaderboard()
    {
        Game game = Play("R");
        Assert.False(game.GameCenterButton.gameObject.activeSelf);
        game.Command("leaderboard");
        Assert.Single(log.ToString().Split('\n'), line => line.Contains("leaderboard shown"));
    }

    [Fact]
    public void DemoScreensSayTheirFeatureIsDisabled()
    {
        Play("R", "contacts", "network");
        Assert.Contains("AddressBook feature is disabled", log.ToString());
        Assert.Contains("NetworkConnectivity feature is disabled", log.ToString());
    }
}
