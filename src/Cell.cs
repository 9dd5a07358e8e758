using UnityEngine;

// Marks a cube of a block.
public class Cell : MonoBehaviour
{
}
