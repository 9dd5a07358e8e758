/*
 * Spawns a prefab as a child every interval seconds, pushes it along this object's facing
 * direction, and removes copies that have fallen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenerateCubes : MonoBehaviour {

    [SerializeField]
    private GameObject prefab;

    public float interval = 2;
    public float startVelocity = 5f;

    // Use this for initialization
    void Start () {
        StartCoroutine(Generate(interval));
    }
	
    IEnumerator Generate(float intervalGenerator) {
        while (true) {
             
            GameObject cube = Instantiate(prefab, this.transform.position, Quaternion.identity, this.transform);
            cube.GetComponent<Rigidbody>().AddForce(this.transform.rotation * new Vector3(0f, 0f, startVelocity));
            yield return new WaitForSeconds(intervalGenerator);
        }
        
    }

    // Update is called once per frame
    void Update () {
        GameObject lowestCube = gameObject;
        bool needDeletion = false;
        // Once more than four children exist, destroys at most one per frame: the lowest child
        // below y = 0. For example, with children at -3, -1 and 2, the one at -3 goes; children at
        // or above 0 are never removed.
        if (transform.childCount > 4) {
            float lowestPosition = 0f;
            for (int i = 0; i < transform.childCount; i++) {
                if (transform.GetChild(i).transform.position.y < lowestPosition) {
                    needDeletion = true;
                    lowestCube = transform.GetChild(i).gameObject;
                    lowestPosition = transform.GetChild(i).transform.position.y;
                } 
            }
        }
        if (needDeletion) {
            Destroy(lowestCube);
        }
	}
}
