/*
 * Plays the clear burst, picking the material by combo level (clamped to the last entry) and
 * emitting 800 × (level + 1) particles per second; level 2 gives 2400.
 */
using System.Collections.Generic;
using UnityEngine;

public class PSColorSwitcher : MonoBehaviour
{
	ParticleSystem ps;
	TetrisGenerator generator;
	public List<Material> materials;

	private void Start()
	{
		ps = GetComponent<ParticleSystem>();
		generator = FindObjectOfType<TetrisGenerator>();
	}

	public void Play()
    {
		int combolevel = generator.GetCurrentComboLevel();
		ps.gameObject.GetComponent<Renderer>().material = materials[Mathf.Clamp(combolevel, 0, materials.Count - 1)];
		var em = ps.emission;
		em.rate = 800 * (combolevel + 1);
		ps.Play();
	}
}
