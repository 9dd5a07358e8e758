/*
 * Spawns the next falling piece: it saves the game, builds a Block of one to four cells from a
 * random shape, material and number of quarter turns, sets its fall speed from difficulty and adds
 * it to the tower. comboCounter and layerCleared link spawns to IterateComboCounter, so a clear
 * between two spawns keeps the combo growing and a spawn with no clear resets it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TetrisGenerator : MonoBehaviour
{
	public GameObject cell;
	public List<Material> materials = new List<Material>();
	public float difficulty;
	public MainBlock tower;

	// World units per second; the fast fall is this many times the normal one.
	[SerializeField] private float minFallSpeed = 10f;
	[SerializeField] private float maxFallSpeed = 25f;
	[SerializeField] private float fastFallFactor = 6f;
	[SerializeField] private int spawnLayer = 14;

	// Flat shapes as (x, z) column pairs in the 3x3 footprint, each turned about the centre.
	static readonly int[][] shapes =
	{
		new[] { 0, 0 },
		new[] { -1, 1 },
		new[] { -1, 0, 0, 0 },
		new[] { -1, 1, 0, 1 },
		new[] { -1, 0, 0, 0, 1, 0 },
		new[] { -1, 1, 0, 1, 1, 1 },
		new[] { -1, 1, 0, 1, 0, 0 },
		new[] { -1, 1, 0, 1, -1, 0, 0, 0 },
		new[] { -1, 1, 0, 1, 1, 1, 1, 0 },
		new[] { -1, 1, 0, 1, 1, 1, 0, 0 },
		new[] { -1, 1, 0, 1, 0, 0, 1, 0 },
		new[] { -1, 0, 0, 0, 1, 0, 0, 1 },
	};

	int comboCounter;
	bool layerCleared;

	public void Generate()
	{
		SaveUtil.Instance.SaveGame();
		if (!layerCleared)
			comboCounter = 0;
		layerCleared = false;

		GameObject piece = new GameObject("Block");
		// With spawnLayer 14 the piece starts at height 1.8 + 3.1 × 14 = 45.2, and 3.1 is also the
		// cell spacing used below.
		piece.transform.position = new Vector3(0f, 1.8f + 3.1f * spawnLayer, 0f);
		Block block = piece.AddComponent<Block>();
		Material material = materials[Random.Range(0, materials.Count)];
		int[] shape = shapes[Random.Range(0, shapes.Length)];
		int turns = Random.Range(0, 4);
		for (int i = 0; i < shape.Length; i += 2)
		{
			int x = shape[i], z = shape[i + 1];
			// Each turn maps (x, z) to (z, −x); for example (−1, 1) becomes (1, 1) after one turn.
			for (int t = 0; t < turns; t++)
			{
				int previousX = x;
				x = z;
				z = -previousX;
			}
			GameObject cellObject = Instantiate(cell, piece.transform);
			cellObject.transform.localPosition = new Vector3(x * 3.1f, 0f, z * 3.1f);
			cellObject.GetComponent<Renderer>().material = material;
		}

		block.velocity = GetFallSpeed();
		block.mainBlock = tower;
		block.RefreshCells();
		tower.Blocks.Add(block);
		Gameplay.Instance.EnableTutorialTrigger();
	}

	public float GetFallSpeed()
	{
		// Lerp clamps difficulty to 0–1, so with the default values speeds stay between 10 and 25;
		// difficulty 0.5 gives 17.5, and the fast fall 105.
		return Mathf.Lerp(minFallSpeed, maxFallSpeed, difficulty);
	}

	public float GetFastFallSpeed()
	{
		return GetFallSpeed() * fastFallFactor;
	}

	public int GetCurrentComboLevel()
	{
		return comboCounter;
	}

	public void IterateComboCounter()
	{
		comboCounter++;
		layerCleared = true;
	}
}
