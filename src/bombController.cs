/*
 * Times a bomb: after bombTimer seconds it hides itself and spawns the explosion effect, and one
 * second later the object is destroyed. The Timelapse skin stretches the timer from 2.5s to
 * 3.125s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class bombController : MonoBehaviour
{
    // Timer for explosion
    public float bombTimer = 2.5f;
    public GameObject explosionEffect;

    void Start()
    {        
        if(Core.MySkin() == SkinsNames.Timelapse)
        {
            bombTimer *= 1.25f;
        }

        StartCoroutine(BombExplosion());
        StartCoroutine(DestroyDelayed()); 
    }

    IEnumerator BombExplosion()
	{
        yield return new WaitForSeconds (bombTimer);
        if (explosionEffect != null)
        {
            // sound
            if(PlayerPrefs.GetInt("Sound_SFX")==1)
            {
                // Plays only when the Sound_SFX preference is 1.
                GetComponent<AudioSource>().Play();
            }

            // stop rendering
            GetComponent<Renderer>().enabled = false;
            // generate the explosion
            Instantiate (explosionEffect, new Vector3(transform.position.x, transform.position.y, transform.position.z), explosionEffect.transform.rotation);
        }
        
    }

    IEnumerator DestroyDelayed()
	{
        // Destruction lags the blast by one second, so the AudioSource on this object keeps
        // playing for that long.
        yield return new WaitForSeconds (bombTimer+1);
        Destroy (this.gameObject); 
    }

    void OnCollisionEnter (Collision collision)
    {
        // Destroy by explosion hit
        if (collision.gameObject.layer == 13 && collision.gameObject.name.StartsWith("explosion"))
        {
            // A matching hit disables the collider at once and removes the bomb 1.6s later, which
            // can come before its own timer fires.
            GetComponent<SphereCollider> ().enabled = false;
            Destroy (this.gameObject,1.6f);
        } 
    }
}
