/*
 * Animates a mesh as water by rewriting vertex heights on a timer. Unless isStripped is set, Start
 * unwelds the mesh so each triangle corner gets its own vertex, and all three corners share the
 * triangle's mean UV; after normals are recalculated, the faces look flat. The UpdateMesh
 * coroutine reuses the source arrays and new lists that Start prepares, so it must start after
 * them. Each pass sets heights from sine waves, writes the vertices and triangles back,
 * recalculates normals and waits updateInterval seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class FacedWater : MonoBehaviour
{
	/// <summary>
	/// Seconds to wait between mesh rewrites, so the wave moves in steps rather than every frame.
	/// </summary>
	[SerializeField]
	private float updateInterval = 0.1f;
	[SerializeField]
	private bool isStripped;
	public Vector2 range = new Vector2(0.1f, 1f);

	/// <summary>
	/// Wave heights and frequencies for the unwelded path; the stripped path uses speed and
	/// randomTimes instead.
	/// </summary>
	public float AmplitudeX;
	public float AmplitudeY;
	public float speedX;
	public float speedY;
	public float speed = 1.0f;
	public float scaleX;
	public float scaleY;
	/// <summary>
	/// One value per vertex, sin(u + v) of its UV, used by the stripped path as both amplitude and
	/// phase.
	/// </summary>
	private float[] randomTimes;

	Mesh mesh;
	Vector3[] sourceVerts;
	Vector2[] sourceUVs;
	int[] sourceIndices;
	List<Vector3> newVertices;
	List<Vector2> newUVs;
	int[] newIndices;

	void Start()
	{
		mesh = GetComponent<MeshFilter>().mesh;
		float bound_v = 0.1f;

			mesh.bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(1f, 1f, 1f) * bound_v);
		{
			// Reinitialize and clear all the arrays and lists to make way for the new mesh
			int index = 0;
			mesh.RecalculateBounds();

			//Old data
			this.mesh.MarkDynamic();
			sourceIndices = mesh.GetTriangles(0);
			sourceVerts = mesh.vertices;
			sourceUVs = mesh.uv;

			//New data
			this.newIndices = new int[this.sourceIndices.Length];
			this.newVertices = new List<Vector3>();
			this.newUVs = new List<Vector2>();
			float X = 0f, Y = 0f;
			if (!isStripped)
			{
				for (index = 0; index < this.sourceIndices.Length; index++)
				{
					this.newIndices[index] = index;

					this.newVertices.Add(sourceVerts[this.sourceIndices[index]]);

					//Do the math for the uvs only once for all three vertices
					if (index % 3 == 0)
					{
						// Mean of the three corner U values, e.g. 0.1, 0.2 and 0.3 give 0.2; this
						// block runs on the first index of each triangle, so the index count must
						// be a multiple of three.
						float resultX = (sourceUVs[sourceIndices[index]].x + sourceUVs[sourceIndices[index + 1]].x + sourceUVs[sourceIndices[index + 2]].x) / 3;
						float resultZ = (sourceUVs[sourceIndices[index]].x + sourceUVs[sourceIndices[index + 1]].x + sourceUVs[sourceIndices[index + 2]].x) / 3;
						X = (resultX + resultZ) * 0.5f;
						float resultY = (sourceUVs[sourceIndices[index]].y + sourceUVs[sourceIndices[index + 1]].y + sourceUVs[sourceIndices[index + 2]].y) / 3;
						float resultW = (sourceUVs[sourceIndices[index]].y + sourceUVs[sourceIndices[index + 1]].y + sourceUVs[sourceIndices[index + 2]].y) / 3;
						Y = (resultY + resultW) * 0.5f;
					}

					//Use the same UV for all three vertices
					this.newUVs.Add(new Vector2(X, Y));
				}
			}
			else
			{
				// Stripped meshes keep their shared vertices, and newIndices is the same array as
				// sourceIndices.
				newIndices = sourceIndices;
				newVertices = new List<Vector3>(sourceVerts);
				newUVs = new List<Vector2>(sourceUVs);
			}
			mesh.SetVertices(newVertices);
			mesh.SetTriangles(newIndices, 0);
			mesh.SetUVs(0, newUVs);
			mesh.RecalculateNormals();
			mesh.MarkDynamic();
			//Create some random times for each vertice
			randomTimes = new float[newVertices.Count];
			for (int i = 0; i < newVertices.Count; i++)
				randomTimes[i] = Mathf.Sin(newUVs[i].x + newUVs[i].y);

			StartCoroutine(UpdateMesh());
		}
	}

	void OnDestroy()
	{
		StopCoroutine(UpdateMesh());
	}

	IEnumerator UpdateMesh()
	{
		mesh = GetComponent<MeshFilter>().mesh;
		float time = 0;
		while (true)
		{
			int index = 0;
			time += Time.deltaTime;
			if (!isStripped)
			{
				for (index = 0; index < sourceIndices.Length; index++)
				{
					newIndices[index] = index;
					if (index < sourceVerts.Length)
						sourceVerts[index].y = AmplitudeX * Mathf.Sin(sourceUVs[index].x * scaleX + time * speedX) + AmplitudeY * Mathf.Sin(sourceUVs[index].y * scaleY + time * speedY);
					// Each unwelded corner copies the height held by the original vertex it came
					// from.
					newVertices[index] = sourceVerts[this.sourceIndices[index]];
				}
			}
			else
			{
				for (int i = 0; i < sourceVerts.Length; i++)
				{
					if (i < sourceVerts.Length)
						sourceVerts[i].y = Mathf.Sin(Time.time * speed + randomTimes[i] * 3f) * randomTimes[i];
					newVertices[i] = sourceVerts[i];
				}
			}

			//Reassign vertices and triangles to the changed versions (also recalculate the normals to take the change in orientation into account)
			mesh.SetVertices(newVertices);
			mesh.SetTriangles(newIndices, 0);
			mesh.RecalculateNormals();

			yield return new WaitForSeconds(updateInterval);
		}
	}
}
