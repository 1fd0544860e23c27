// Stand-in for the native share sheet (a share plugin), which cannot open here: it prints what it
// would share.
using UnityEngine;

public static class NativeShare {
    public static void Share(string text, string imagePath) {
        Engine.Print("[share] " + text + " " + imagePath);
    }
}
