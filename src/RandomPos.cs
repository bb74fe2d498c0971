/*
 * Repeatedly teleports the object to a random point up to range away on each axis from its start
 * position. It waits updateTime plus up to maxRandomTime seconds between jumps.
 */
using UnityEngine;
using System.Collections;
 
public class RandomPos : MonoBehaviour {
 
    Transform thisTransform;
 
    public float updateTime = 1.0f;
    public float maxRandomTime = 1.5f;
    public float range = 2.0f;
 
    Vector3 startPosition;
 
    void Start()
    {
        thisTransform = transform;
        startPosition = transform.position;
    }
 
    void OnEnable()
    {
        StartCoroutine(update());
    }

    IEnumerator update()
    {
		// The wait comes first, so Start has set startPosition before the first jump uses it.
		yield return new WaitForSeconds(updateTime+ Random.Range(0,maxRandomTime));
		thisTransform.position = startPosition + (Vector3.left * Random.Range(-range,range)) + (Vector3.up* Random.Range(-range,range)) + (Vector3.back* Random.Range(-range,range));
        // Each run starts a fresh coroutine for the next jump, so the loop continues without end.
        StartCoroutine(update());
    }
 
}
