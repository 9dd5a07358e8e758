/*
 * Pressing C captures the camera view into two render textures and writes each one as a PNG in
 * persistentDataPath. A counter kept in PlayerPrefs numbers each pair; for example, the third run
 * writes iPhonePlus_3.png and iPadPro_3.png. The counter is saved only after both files are
 * written.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class ScreenShotMaker : MonoBehaviour {

	[SerializeField]
	private Camera camera;

	[SerializeField]
	private Canvas canvas;

	[SerializeField]
	private RenderTexture iPhonePlus;
	[SerializeField]
	private RenderTexture iPadPro;

	void Update () {
		if (Input.GetKeyDown (KeyCode.C)) {
			
			StartCoroutine (MakeScreenShots ());

		}
	}

	private IEnumerator MakeScreenShots(){ 

		int n = 0;

		if (PlayerPrefs.HasKey ("ScreenShotNumber")) {
			n = PlayerPrefs.GetInt ("ScreenShotNumber");
		}
		n++;

		camera.targetTexture = iPhonePlus;
		yield return new WaitForEndOfFrame ();
		Texture2D tex = new Texture2D (iPhonePlus.width, iPhonePlus.height, TextureFormat.RGB24, false);
		// ReadPixels copies from the active render texture, so the target must be made active
		// before reading.
		RenderTexture.active = iPhonePlus;
		camera.Render ();
		tex.ReadPixels (new Rect (0,0, iPhonePlus.width,iPhonePlus.height), 0, 0);
		tex.Apply ();
		byte[] bytes = tex.EncodeToPNG ();
		Destroy (tex);

		string screenShotPath = Application.persistentDataPath + "/iPhonePlus_" + n.ToString() + ".png";
		File.WriteAllBytes (screenShotPath, bytes);
		camera.targetTexture = null;

		yield return new WaitForEndOfFrame ();

		camera.targetTexture = iPadPro;
		// Calls any Awake and Start methods on the canvas object's components again, then waits a
		// frame so the iPadPro texture is drawn before it is read.
		canvas.SendMessage ("Awake");
		canvas.SendMessage ("Start");
		yield return new WaitForEndOfFrame ();

		tex = new Texture2D (iPadPro.width, iPadPro.height, TextureFormat.RGB24, false);
		RenderTexture.active = iPadPro;
		tex.ReadPixels (new Rect (0,0, iPadPro.width,iPadPro.height), 0, 0);
		tex.Apply ();
		bytes = tex.EncodeToPNG ();
		Destroy (tex);

		screenShotPath = Application.persistentDataPath + "/iPadPro_" + n.ToString() + ".png";
		File.WriteAllBytes (screenShotPath, bytes);

		PlayerPrefs.SetInt ("ScreenShotNumber", n);
		camera.targetTexture = null;

	}
}
