/// <summary>
/// The screenshot that is shared. This class hides UnityEngine.ScreenCapture in the game's scripts.
/// </summary>
public static class ScreenCapture {
    public static string FilePath {
        get { return UnityEngine.Application.persistentDataPath + "/screenshot.png"; }
    }

    public static void Save() {
        UnityEngine.ScreenCapture.CaptureScreenshot(FilePath);
    }
}
