using UnityEngine;

// A per-scene singleton: the one in the loaded scene, found again after a reload.
public class BaseSceneManager<T> : MonoBehaviour where T : MonoBehaviour {

    private static T instance;

    public static T Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
