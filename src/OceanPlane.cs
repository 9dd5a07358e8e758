/*
 * Spawns a SizeX by SizeY grid of prefab copies, centred on the origin and one unit apart. Each
 * frame their heights are set from a sine along x plus a cosine along z, both drifting with time.
 */
using UnityEngine;

public class OceanPlane : MonoBehaviour
{
	[SerializeField]public GameObject prefab;
	public int SizeX;
	public int SizeY;

	public float SpeedX;
	public float SpeedY;

	public float ScaleX;
	public float ScaleY;

	public float OffsetVertical;

	GameObject[,] objects;

	public float time;

	void Start()
	{
		objects = new GameObject[SizeX, SizeY];
		for (int i = 0; i < SizeX; i++)
		{
			for (int j = 0; j < SizeY; j++)
			{
				objects[i, j] = Instantiate(prefab, new Vector3(i - SizeX / 2.0f, 0, j - SizeY / 2.0f), Quaternion.identity);
			}
		}
	}

	void Update()
	{
		time += Time.deltaTime;
		for (int i = 0; i < SizeX; i++)
		{
			for (int j = 0; j < SizeY; j++)
			{
				// Each term lies between -1 and 1, so heights stay within -OffsetVertical ± 2.
				objects[i, j].transform.position = new Vector3(i - SizeX / 2.0f, -OffsetVertical + Mathf.Sin(i * ScaleX / SizeX * 0.5f + time * SpeedX) + Mathf.Cos(j * ScaleY / SizeY * 0.8f + time * SpeedY), j - SizeY / 2.0f);
			}
		}
	}
}
