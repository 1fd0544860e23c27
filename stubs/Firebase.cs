// Stand-in for the analytics service (Firebase.Analytics), which cannot be reached here: it prints
// each event that would leave the device.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics {
    public class Parameter {
        internal readonly string text;

        public Parameter(string name, long value) {
            text = " " + name + "=" + value;
        }
    }

    public static class FirebaseAnalytics {
        public static void LogEvent(string name, params Parameter[] parameters) {
            Engine.Print("[analytics] " + name + string.Concat(parameters.Select(p => p.text)));
        }
    }
}
