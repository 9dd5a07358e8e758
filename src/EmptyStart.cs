/*
 * Splash scene controller: on Awake it shows a splash sprite matching the exact screen height,
 * requests the ad, score and save manager instances, picks a quality level from system memory,
 * then loads the Main scene after 1.5 seconds.
 */
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EmptyStart : MonoBehaviour {

	private void Awake()
	{
		switch (Screen.height)
		{
		case 1334:
			splashScreen.sprite = splash_750_1334;
			break;
		case 2048:
			splashScreen.sprite = splash_1536_2048;
			break;
		case 1136:
			splashScreen.sprite = splash_640_1136;
			break;
		case 480:
			splashScreen.sprite = splash_320_480;
			break;
		case 960:
			splashScreen.sprite = splash_640_960;
			break;
		case 1920:
			splashScreen.sprite = splash_1080_1920;
			break;
		case 1024:
			splashScreen.sprite = splash_768_1024;
			break;
		// Any other height leaves the Image's current sprite in place.
		default:
			break;
		}
		BaseGameManager<AdsManager>.GetInstance();
		BaseGameManager<ScoreManager>.GetInstance();
		BaseGameManager<SaveManager>.GetInstance();

		QualitySettings.SetQualityLevel(0);
		// systemMemorySize is in megabytes, so about 4 GB or more raises the level from 0 to 1.
		if(SystemInfo.systemMemorySize >= 4000)
			QualitySettings.SetQualityLevel(1);

		StartCoroutine(WaitCoroutine());
	}

	IEnumerator WaitCoroutine()
	{
		yield return new WaitForSeconds(1.5f);
		SceneManager.LoadScene("Main");
	}
	[SerializeField]
	Sprite splash_750_1334, splash_1536_2048, splash_640_1136, splash_320_480,
		splash_640_960, splash_1080_1920, splash_768_1024;

	[SerializeField]
	Image splashScreen;
}
