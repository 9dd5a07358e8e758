using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour
{
	public bool isKinematic;
	public float velocity;
	public MainBlock mainBlock;
	public bool ScoreEarned;
	public bool isActivated;

	const float unit = 3.1f;
	const float layer0 = 1.8f;
	const int landedLayer = 8;

	List<Cell> cells = new List<Cell>();

	public void CustomUpdate()
	{
		RefreshCells();
		if (cells.Count == 0)
		{
			if (!mainBlock.BlocksToRemove.Contains(this))
				mainBlock.BlocksToRemove.Add(this);
			return;
		}
		if (isKinematic)
			return;

		// Room left before a cell reaches layer 0 or sits on a settled cell of its column (world
		// positions). A cell up to half a unit above counts too, and for the falling piece (no
		// parent) any cell: one that slid into the stack while the tower turned is lifted onto it.
		float room = float.MaxValue;
		foreach (Cell cell in cells)
		{
			Vector3 position = cell.transform.position;
			float floor = layer0;
			foreach (Cell other in mainBlock.Cells)
			{
				if (!other)
					continue;
				Vector3 otherPosition = other.transform.position;
				if (Mathf.Abs(otherPosition.x - position.x) < 0.2f && Mathf.Abs(otherPosition.z - position.z) < 0.2f && (otherPosition.y < position.y + unit / 2f || transform.parent == null))
				{
					Block otherBlock = other.GetComponentInParent<Block>();
					if (otherBlock && otherBlock != this && otherBlock.isKinematic)
						floor = Mathf.Max(floor, otherPosition.y + unit);
				}
			}
			room = Mathf.Min(room, position.y - floor);
		}

		float step = velocity * Time.deltaTime;
		if (room > step)
		{
			transform.position -= new Vector3(0f, step, 0f);
			return;
		}
		transform.position -= new Vector3(0f, room, 0f);
		Land();
	}

	void Land()
	{
		Transform tower = mainBlock.transform;
		transform.SetParent(tower);
		// Square up with the tower: a quarter turn, and the first cell on the grid in its axes.
		transform.localRotation = Quaternion.Euler(0f, Mathf.Round(transform.localRotation.eulerAngles.y / 90f) * 90f, 0f);
		Vector3 offset = cells[0].transform.position - tower.position;
		Vector3 local = new Vector3(Vector3.Dot(offset, tower.right), Vector3.Dot(offset, tower.up), Vector3.Dot(offset, tower.forward));
		Vector3 grid = new Vector3(Mathf.Round(local.x / unit) * unit, Mathf.Round((local.y - layer0) / unit) * unit + layer0, Mathf.Round(local.z / unit) * unit);
		transform.localPosition += grid - local;

		isKinematic = true;
		velocity = 0f;
		SetLayerRecursively(gameObject, landedLayer);

		if (!isActivated)
		{
			mainBlock.downSound.Play();
			isActivated = true;
		}
		if (!ScoreEarned)
		{
			Gameplay.Instance.ScoreEarned(cells.Count);
			ScoreEarned = true;
		}
	}

	public void RefreshCells()
	{
		cells.Clear();
		cells.AddRange(GetComponentsInChildren<Cell>());
	}

	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		for (int i = 0; i < obj.transform.childCount; i++)
			SetLayerRecursively(obj.transform.GetChild(i).gameObject, layer);
	}
}
