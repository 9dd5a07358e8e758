/// <summary>
/// Each time the object is enabled it hides itself two seconds later, and while it is active,
/// pressing Escape quits the application.
/// </summary>
public class PressBack : UnityEngine.MonoBehaviour {
    private void OnEnable() {
        // Re-enabling restarts the full two-second countdown, because deactivation stops the
        // running coroutine.
        StartCoroutine(CloseIn2Sec());
    }
    private void Update() {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape)) {
            UnityEngine.Application.Quit();
        }
    }
    private System.Collections.IEnumerator CloseIn2Sec() {
        yield return new UnityEngine.WaitForSeconds(2f);
        gameObject.SetActive(false);
    }
}
