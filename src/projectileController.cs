/*
 * Gives a projectile a fixed horizontal velocity chosen by its mode at spawn. It is removed after
 * maxDuration seconds or when it hits the Player-tagged object. The Timelapse skin cuts speed from
 * 5 to 3.75.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class projectileController : MonoBehaviour
{
    public ProjectileMode mode;
    public float speed = 5f;
    public float maxDuration = 15f;

    private Rigidbody rigidb;
    
    // Start is called before the first frame update
    void Start()
    {
        if(Core.MySkin() == SkinsNames.Timelapse)
        {
            speed *= 0.75f;
        }

        rigidb = GetComponent<Rigidbody>();
        if(mode == ProjectileMode.ToPlayer)
        {
            // Aims at the player's position at spawn only; the shot does not track the player
            // afterwards.
            rigidb.velocity = (GameObject.FindGameObjectWithTag("Player").transform.position - this.transform.position).normalized * speed;
        }
        if (mode == ProjectileMode.Left)
        {
            rigidb.velocity = Vector3.forward * speed;
        }
        if (mode == ProjectileMode.Right)
        {
            rigidb.velocity = Vector3.forward * -speed;
        }
        // Vector3.left is -X, so Top travels toward -X and Bottom toward +X; Left and Right travel
        // along +Z and -Z.
        if (mode == ProjectileMode.Top)
        {
            rigidb.velocity = Vector3.left * speed;
        }
        if (mode == ProjectileMode.Bottom)
        {
            rigidb.velocity = Vector3.left * -speed;
        }        
        // avoid diagonals
        Vector3 newVelocity = rigidb.velocity;
        // Dropping y after normalising also lowers the ToPlayer speed: (3, 4, 0) at speed 5
        // becomes (3, 0, 0), a speed of 3.
        newVelocity.y *= 0;
        rigidb.velocity = newVelocity;        

        StartCoroutine(DestroyDelayed());
    }   

    IEnumerator DestroyDelayed()
	{
        yield return new WaitForSeconds (maxDuration);
        Destroy (this.gameObject); 
    }


    void OnCollisionEnter (Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            Destroy (this.gameObject);            
        }    
    }
}
