/*
 * Limits an explosion's lifetime. Its sphere collider is disabled after colliderDuration (3s), and
 * the whole object is destroyed after totalDuration (5s), so it lingers two seconds without its
 * collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class floorExplosionController : MonoBehaviour
{
    // Disable collider at "colliderDuration" time
    public float colliderDuration = 3f;
    public float totalDuration = 5f;
    public SphereCollider collider;
    void Start()
    {
        StartCoroutine (DisableCollider());
        StartCoroutine(DestroyDelayed()); 
    }

    IEnumerator DisableCollider()
	{
        yield return new WaitForSeconds (colliderDuration);
        collider.enabled = false;   
    }

    IEnumerator DestroyDelayed()
	{
        yield return new WaitForSeconds (totalDuration);
        Destroy (this.gameObject); 
    }

}
