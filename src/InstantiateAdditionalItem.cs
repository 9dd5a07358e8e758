/*
 * Spawns a prefab at the world origin, without a parent, and destroys that copy when this object
 * is destroyed, provided the copy still exists.
 */
using UnityEngine;

public class InstantiateAdditionalItem : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    private GameObject instance;

    // Use this for initialization
    void Start()
    {
        instance = Instantiate(prefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
    }

    private void OnDestroy()
    {
        if (instance)
        {
            Destroy(instance);
        }
    }

}
