using UnityEngine;

/// <summary>
/// Rating, leaderboard and sharing. The player's rate answers are stored in PlayerPrefs.
/// </summary>
public static class SocialUtil {
    const string KeyRated = "SocialUtil_KeyRated";
    const string KeyNeverRate = "SocialUtil_KeyNeverRate";

    const string StoreUrl = "market://details?id=com.dalvanix.brick";

    public static void Rate() {
        PlayerPrefs.SetInt(KeyRated, 1);
        Application.OpenURL(StoreUrl);
    }

    public static void NeverRate() {
        PlayerPrefs.SetInt(KeyNeverRate, 1);
    }

    public static bool IsRated() {
        return PlayerPrefs.GetInt(KeyRated, 0) == 1;
    }

    public static bool IsNeverRate() {
        return PlayerPrefs.GetInt(KeyNeverRate, 0) == 1;
    }

    public static void ShowLeaderBoard() {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Shares the score with the screenshot that ScreenCapture.Save took.
    /// </summary>
    public static void ShareNative(int score) {
        NativeShare.Share("I scored " + score + "! Can you beat it?", ScreenCapture.FilePath);
    }
}
