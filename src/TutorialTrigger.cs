using UnityEngine;

// Shows the next control tutorial when a falling piece passes below this height.
public class TutorialTrigger : MonoBehaviour
{
	void Update()
	{
		foreach (Block block in FindObjectsOfType<Block>())
		{
			if (block.transform.parent != null || block.isKinematic)
				continue;
			foreach (Cell cell in block.GetComponentsInChildren<Cell>())
			{
				if (cell.transform.position.y < transform.position.y)
				{
					Gameplay.Instance.TutorialTrigger();
					return;
				}
			}
		}
	}
}
