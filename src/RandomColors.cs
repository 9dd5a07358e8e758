/*
 * Gives each scene start a random colour theme: one random index picks both a main colour and a
 * fog colour. The background material and the fog fade to them over half a second, while the text
 * gradient switches at once. It then copies colour and transparency values from three setting
 * materials into their originals, and hands the TetrisGenerator its cell prefab and cube
 * materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomColors : MonoBehaviour {

	[SerializeField]
	private GameObject CellPrefab;
	[SerializeField]
	private GameObject CellPrefabLight;
	[SerializeField]
	private Material BackGroundMat;
	[SerializeField]
	private Material TextGrad;
	[SerializeField]
	private List<Color> mainColor;
	[SerializeField]
	private List<Color> fogColor;

	[SerializeField]
	private Material PlatoColorOrig;
	[SerializeField]
	private Material PlatoColorSetting;
	[SerializeField]
	private Material ParticlesMaterialOriginal;
	[SerializeField]
	private Material ParticlesMaterialSetting;
	[SerializeField]
	private Material ParticlesMaterialDestructOriginal;
	[SerializeField]
	private Material ParticlesMaterialDestructSetting;

	[SerializeField]
	private List<Material> cubeMaterials;

	void Start () {
		// Integer Random.Range excludes the upper bound, so i is a valid mainColor index; the same
		// i also indexes fogColor in BGColorLerp, so that list needs at least as many entries.
		int i = Random.Range(0, mainColor.Count);

		StartCoroutine(BGColorLerp(mainColor [i], 0.5f,i));
		
		TextGrad.SetColor ("_MidColor", mainColor[i]);
		TextGrad.SetColor ("_SpecColor", mainColor[i]);
		TextGrad.SetColor ("_ColorMain", mainColor[i]);

		ChangeColors (ref ParticlesMaterialOriginal, ref ParticlesMaterialSetting);
		ChangeColors (ref ParticlesMaterialDestructOriginal, ref ParticlesMaterialDestructSetting);
		ChangeColors (ref PlatoColorOrig, ref PlatoColorSetting);

		var gen = FindObjectOfType<TetrisGenerator> ();
		if(CellPrefab != null) gen.cell = CellPrefab;
		// When both prefabs are set, this second assignment wins and the generator uses
		// CellPrefabLight.
		if(CellPrefabLight != null) gen.cell = CellPrefabLight;
		// Clearing before AddRange leaves the generator with exactly the cubeMaterials list.
		gen.materials.Clear ();
		gen.materials.AddRange (cubeMaterials);
	}

	private IEnumerator BGColorLerp(Color toColor, float time, int i){

		Color fromColor = BackGroundMat.GetColor ("_ColorMain");
		Color fogFromColor = RenderSettings.fogColor;
		float timer = 0;
		do {
			timer += Time.deltaTime;
			// Clamp01 caps the blend at 1 on the last frame; for example, with time 0.5 and 0.2 s
			// elapsed, the blend is 0.4.
			Color lerped = Color.Lerp (fromColor, toColor, Mathf.Clamp01 (timer / time));
			BackGroundMat.SetColor ("_ColorMain", lerped);
			RenderSettings.fogColor = Color.Lerp (fogFromColor, fogColor[i], Mathf.Clamp01 (timer / time));
			yield return 0;
		} while (timer < time);
	}

	public void ChangeColors(ref Material matorig, ref Material matfrom){
		matorig.SetColor("_ColorMain", matfrom.GetColor ("_ColorMain"));
		matorig.SetColor ("_MidColor", matfrom.GetColor ("_MidColor"));
		matorig.SetColor ("_SpecColor", matfrom.GetColor ("_SpecColor"));
		matorig.SetFloat("_Transparency", matfrom.GetFloat("_Transparency"));
	}

	void Update () {
	}
}
