/*
 * Moves the object around a circle of the given radius while turning it about y by the same step,
 * so it keeps facing along its path. angle, which starts at rotationAngle, tracks its place on the
 * circle in degrees.
 */
using UnityEngine;

public class MoveAround : MonoBehaviour
{
	[SerializeField] protected float speed;
	[SerializeField] protected float radius;
	[SerializeField] protected float rotationAngle;

	float angle;

	private void Start()
	{
		angle = rotationAngle;
	}

	void Update()
    {
		float rotatedAngle = speed * Time.deltaTime / 2 * Mathf.PI * radius;
		transform.Rotate(0, rotatedAngle, 0);

		Vector3 deltaPosition = new Vector3(radius * (Mathf.Sin(Mathf.Deg2Rad * (angle + rotatedAngle)) - Mathf.Sin(Mathf.Deg2Rad * angle)), 0, radius * (Mathf.Cos(Mathf.Deg2Rad * (angle + rotatedAngle)) - Mathf.Cos(Mathf.Deg2Rad * angle)));

		angle += rotatedAngle;
		transform.localPosition += deltaPosition;
	}

}
