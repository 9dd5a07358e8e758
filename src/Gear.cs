/*
 * Spins this object around its Y axis by the tower's rotation change since the last frame, scaled
 * by velocity. For example, a 5 degree tower turn with velocity 2 turns it 10 degrees.
 */
using UnityEngine;

public class Gear : MonoBehaviour {

    public GameObject tower;
    public Quaternion towerRot;
    public float velocity = 1f;

    // Use this for initialization
    void Start () {
        tower = FindObjectOfType<MainBlock>().gameObject;
        towerRot = tower.transform.rotation;
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 delta = (tower.transform.rotation.eulerAngles - towerRot.eulerAngles) * velocity;
        transform.Rotate(
            new Vector3(0f, delta.y, 0f)
        );
        towerRot = tower.transform.rotation;
    }
}
