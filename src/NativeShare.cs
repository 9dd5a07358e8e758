/*
 * Renders a dedicated camera into a screen-sized RenderTexture, saves the result as a PNG under
 * persistentDataPath and passes it to Android's share sheet with text. Start must size the texture
 * before ShareScreenshotWithText reads pixels at the same width and height.
 */
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    [SerializeField]
    private RenderTexture screenShotMaker;
    [SerializeField]
    private Camera captureScreen;

    private string screenShotName = "tower_screenshot.png";

    void Start()
    {
        int width = Screen.width;
        int height = Screen.height;
        screenShotMaker.width = width;
        screenShotMaker.height = height;
	}

	public void ShareScreenshotWithText(string text)
    {
        int width = Screen.width;
		int height = Screen.height;

		// Render draws the camera once while it is active; it is deactivated again so it does not
		// draw every frame.
		captureScreen.gameObject.SetActive(true);
		captureScreen.Render();
		captureScreen.gameObject.SetActive(false);

        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);

        // ReadPixels reads from RenderTexture.active, so this selects the captured texture as the
        // source.
        RenderTexture.active = screenShotMaker;
        
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenShot.Apply();

        byte[] bytes = screenShot.EncodeToPNG();
        // The PNG bytes are already encoded, so the texture can be destroyed.
        Object.Destroy(screenShot);

        string filePath = Application.persistentDataPath + "/" + screenShotName;
        System.IO.File.WriteAllBytes(filePath, bytes);

        Share(text, filePath, "https://play.google.com/store/apps/details?id=com.example.towergame");
    }

    void Share(string shareText, string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", jChooser);
    }
}
