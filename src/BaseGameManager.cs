using UnityEngine;

// A game-wide singleton: made on first use on its own object, kept across scene loads.
public class BaseGameManager<T> : MonoBehaviour where T : MonoBehaviour {

    private static T instance;

    public static T GetInstance() {
        if (instance == null) {
            GameObject go = new GameObject(typeof(T).Name);
            DontDestroyOnLoad(go);
            instance = go.AddComponent<T>();
        }
        return instance;
    }
}
