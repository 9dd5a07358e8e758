/*
 * Sets the sibling Text component, once at Start, to the localized string for the serialized key.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private string key;

    public LocalizedText()
    {
    }

    private void Start()
    {
        GetComponent<Text>().text = LocalizationManager.GetInstance().GetString(key);
    }

    private void Update()
    {
    }
}
