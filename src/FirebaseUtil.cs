/*
 * Logs one "score" analytics event with the score and a 1 or 0 for whether the run used a
 * continue.
 */
using Firebase.Analytics;

/// <summary>
/// The game's analytics events.
/// </summary>
public static class FirebaseUtil {
    public static void Log_Score(int score, bool isPlayWithContinue) {
        FirebaseAnalytics.LogEvent("score", new Parameter("score", score),
            new Parameter("continue", isPlayWithContinue ? 1 : 0));
    }
}
