using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses released objects before it makes new ones from the prefab.
/// </summary>
public class PoolCtrl : MonoBehaviour {
    public static PoolCtrl Instance { get; private set; }

    /// <summary>
    /// EntityType.Digit is the only kind, so every object comes from this prefab.
    /// </summary>
    public GameObject digitPrefab;

    readonly Stack<GameObject> released = new Stack<GameObject>();

    void Awake() {
        Instance = this;
    }

    public GameObject GetObject(EntityType type) {
        GameObject obj = released.Count > 0 ? released.Pop() : Instantiate(digitPrefab);
        obj.SetActive(true);
        return obj;
    }

    public void ReleaseObject(GameObject obj) {
        obj.SetActive(false);
        released.Push(obj);
    }
}
