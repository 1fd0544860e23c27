/*
 * Static wrapper around PlayerPrefs for persistent player progress: best score, play count, star
 * balance, checkpoints, unlocked and selected balls, and a promo-click flag. Each getter falls
 * back to a default when its key is absent, 0 for numbers and DefaultBall for the selected ball.
 */
using UnityEngine;

public static class Setting {
    const string KeyBestScore = "Setting_KeyBestScore";
    const string KeyPlayCount = "Setting_KeyPlayCount";
    const string KeyStarCount = "Setting_KeyStarCount";
    const string KeyCheckPoint = "Setting_KeyCheckPoint";
    const string KeyMaxCheckPointPassed = "Setting_KeyMaxCheckPointPassed";
    const string KeyBallUnlockedPrefix = "Setting_KeyBallUnlockedPrefix_";
    const string KeySelectedBall = "Setting_KeySelectedBall";

    public const string DefaultBall = "ball1";

    const string KeyPromoClicked = "Setting_KeyPromoClicked";


    /// <summary>
    /// Only raises the stored best; equal or lower values leave it unchanged.
    /// </summary>
    public static void UpdateBestScore(int value) {
        if (value > GetBestScore()) {
            PlayerPrefs.SetInt(KeyBestScore, value);
        }
    }

    public static int GetBestScore() {
        return PlayerPrefs.GetInt(KeyBestScore, 0);
    }

    public static void SetPlayCount(int value) {
        PlayerPrefs.SetInt(KeyPlayCount, value);
    }

    public static int GetPlayCount() {
        return PlayerPrefs.GetInt(KeyPlayCount, 0);
    }

    public static int GetStarCount() {
        return PlayerPrefs.GetInt(KeyStarCount, 0);
    }

    public static void SetStarCount(int value) {
        if (value > 99999) { //star count max is 99999
            value = 99999;
        }
        PlayerPrefs.SetInt(KeyStarCount, value);
    }

    /// <summary>
    /// Returns 5 for scores up to 11, else 5 * score / 4 with integer division, e.g. 12 gives 15
    /// and 13 gives 16.
    /// </summary>
    public static int GetStarCost(int scoreValue) {
        int i = 5;
        if (scoreValue > 11) {
            i = 5 * scoreValue / 4;
        }
        return i;
    }

    /// <summary>
    /// The current checkpoint is stored even when lower, while the separate maximum only ever
    /// increases.
    /// </summary>
    public static void SetCheckPoint(int checkpoint) {
        PlayerPrefs.SetInt(KeyCheckPoint, checkpoint);

        //update max
        if (checkpoint > GetMaxCheckPointPassed()) {
            PlayerPrefs.SetInt(KeyMaxCheckPointPassed, checkpoint);
        }
    }

    public static int GetCheckPoint() {
        return PlayerPrefs.GetInt(KeyCheckPoint, 0);
    }

    public static int GetMaxCheckPointPassed() {
        return PlayerPrefs.GetInt(KeyMaxCheckPointPassed, 0);
    }

    /// <summary>
    /// DefaultBall counts as unlocked with no stored key; other balls need their prefixed key set
    /// to 1 by SetBallUnlocked.
    /// </summary>
    public static bool IsBallUnlocked(string ballId) {
        return ballId.Equals(DefaultBall) || PlayerPrefs.GetInt(KeyBallUnlockedPrefix + ballId, 0) == 1;
    }

    public static void SetBallUnlocked(string ballId) {
        PlayerPrefs.SetInt(KeyBallUnlockedPrefix + ballId, 1);
    }

    public static string GetSelectedBall() {
        return PlayerPrefs.GetString(KeySelectedBall, DefaultBall);
    }

    public static void SetSelectedBall(string ballId) {
        PlayerPrefs.SetString(KeySelectedBall, ballId);
    }

    public static void OnPromoClicked() {
        PlayerPrefs.SetInt(KeyPromoClicked, 1);
    }

    public static bool IsPromoClicked() {
        return PlayerPrefs.GetInt(KeyPromoClicked, 0) == 1;
    }

}
