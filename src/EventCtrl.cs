using System.Collections.Generic;

/// <summary>
/// Named events between the screens and the services: "PurchaseStart", "PurchaseFinish" and
/// "VideoAdsRewarded". A handler gets the sender and the event's data.
/// </summary>
public class EventCtrl {
    public delegate void Listener(object sender, object data);

    public static EventCtrl Instance { get; } = new EventCtrl();

    readonly Dictionary<string, Listener> listeners = new Dictionary<string, Listener>();

    public void AddListener(string eventName, Listener listener) {
        listeners[eventName] = listeners.GetValueOrDefault(eventName) + listener;
    }

    public void RemoveListener(string eventName, Listener listener) {
        listeners[eventName] = listeners.GetValueOrDefault(eventName) - listener;
    }

    public void TriggerEvent(string eventName, object sender, object data) {
        listeners.GetValueOrDefault(eventName)?.Invoke(sender, data);
    }
}
