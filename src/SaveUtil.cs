/*
 * Keeps inactive clones of the MainBlock object as snapshots and can swap one back in as the live
 * tower. SaveGame drops the oldest clone when more than five exist, so at most six are held.
 * LoadGame restores index 0, the oldest, and points TetrisGenerator and Gameplay at it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveUtil : BaseSceneManager<SaveUtil> {

	public List<GameObject> Fakeplato;
	private GameObject MainPlato;

	// Use this for initialization
	void Start () {
		Fakeplato = new List<GameObject> ();
		MainPlato = FindObjectOfType<MainBlock> ().gameObject;
	}

	public void SaveGame () {
		if (Fakeplato.Count > 5) {
			DestroyImmediate (Fakeplato [0]);
			Fakeplato.RemoveAt (0);
		}

		GameObject fake = Instantiate (MainPlato);
		fake.SetActive (false);
		Fakeplato.Add (fake);
	}

	public void LoadGame () {

		GameObject fake = Fakeplato [0];
		Fakeplato.RemoveAt (0);
		DestroyImmediate (MainPlato);
		fake.SetActive (true);

		var mainBlock = fake.GetComponent<MainBlock> ();
		mainBlock.RefreshBlocks ();
		mainBlock.RefreshCells ();
		mainBlock.checkfield = true; 

		mainBlock.RefreshGeneration ();

		FindObjectOfType<TetrisGenerator> ().tower = fake.GetComponent<MainBlock> ();
		Gameplay.Instance.tower = fake.GetComponent<MainBlock> ();

		// Later SaveGame calls clone the restored object.
		MainPlato = mainBlock.gameObject;
	}
}
