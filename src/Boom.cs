using System.Collections;
using UnityEngine;

public class Boom : MonoBehaviour
{
	[SerializeField] private float duration = 1.5f;

	void OnEnable()
	{
		StartCoroutine(Explode());
	}

	IEnumerator Explode()
	{
		// One frame late, so the copy that Gameplay hides right after loading it stays silent.
		yield return null;
		ParticleSystem particles = GetComponentInChildren<ParticleSystem>();
		if (particles)
			particles.Play();
		AudioSource sound = GetComponentInChildren<AudioSource>();
		if (sound)
			sound.Play();
		yield return new WaitForSeconds(duration);
		gameObject.SetActive(false);
	}
}
