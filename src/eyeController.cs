/*
 * Drives an enemy that wanders and, when it has a projectile prefab, shoots from its eye object at
 * a player within MaxDistancePlayer. MoveToRandomPos centres each leg on the player while the
 * player is within that distance, and on the spawn point otherwise. FixedUpdate starts a new leg
 * whenever moving is clear. CheckVisibility runs every 0.5s: it clears isVisible and moving when
 * the player is over 20 units away, and restarts the shot loop when the player returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class eyeController : MonoBehaviour
{
    public float shotPeriodicity = 5f;
    public float minDistancePlayer = 2.5f;
    public float MaxDistancePlayer = 10f;
    public float patrolArea = 10f;
    public float moveSpeed = 10f;
    public float avoidStep = -0.01f;        
    public float avoidSpeed = 25f; 

    public GameObject projectile;
    public GameObject eye;

    private float limitX = 200f;
    private float limitZ = 200f;
    private bool isVisible = true;

    private GameObject player;
    private Vector3 originalPos;
    private bool moving = false;   
    private Vector3 destination;

    private bool canAttack = false;

    // Start is called before the first frame update
    void Start()
    {
        // The Timelapse skin changes shotPeriodicity from 5 to 6.25 and moveSpeed from 10 to 7.5.
        if(Core.MySkin() == SkinsNames.Timelapse)
        {
            shotPeriodicity *= 1.25f;
            moveSpeed *= 0.75f;
        }

        originalPos = this.transform.position;
        player = GameObject.FindGameObjectWithTag("Player");
        // With no projectile this enemy only moves; CheckVisibility restarts PeriodicShot only
        // with one.
        if(projectile != null)
        {
            // shot
            StartCoroutine (PeriodicShot());
        }

        // Each movement limit is one past the largest tile x or z; destinations are clamped to
        // -1..limit.
        limitX = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions.Max(t=>t.x)+1;
        limitZ = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions.Max(t=>t.z)+1;

        InvokeRepeating ("CheckVisibility",0f, 0.5f); // check visibility every 0.5s

        Invoke("AllowShot", 2.5f);
    }

    void AllowShot()
    {
        canAttack = true;
    }

    void CheckVisibility()
    {
        if(Vector3.Distance(player.transform.position, this.transform.position) > 20f)
        {
            // pause movement
            this.moving = false;
            this.isVisible = false;
            this.gameObject.SetActive(false);
        }
        else
        {
            if(!this.isVisible)
            {
                // restart movement
                this.isVisible = true;
                this.gameObject.SetActive(true);
                if(projectile != null)
                    StartCoroutine (PeriodicShot());
            }        
        }
    }

    void FixedUpdate ()
    {
        if(!isVisible) return;

        // Move randomly      
        if(!moving)
        {
            // MoveToRandomPos sets moving before its first yield, so the next FixedUpdate does not
            // start a second leg.
            StartCoroutine (MoveToRandomPos());
        }       
    }


    /// <summary>
    /// Loops until isVisible is false. Each cycle waits shotPeriodicity and fires only if the
    /// player is within MaxDistancePlayer at that moment, so a cycle with the player out of range
    /// passes without a shot.
    /// </summary>
    IEnumerator PeriodicShot()
    {
        while(true)
        {
            if(!this.isVisible) yield break;
            if(!this.canAttack)
            {
                yield return new WaitForSeconds (0.5f);
            }

            // periodicity
            yield return new WaitForSeconds (shotPeriodicity);
            // Shot
            if(Vector3.Distance(player.transform.position, this.transform.position) <= MaxDistancePlayer)
            {
                // The projectile starts at the eye object's position rather than at this enemy's
                // centre.
                Instantiate(projectile, new Vector3(eye.transform.position.x, eye.transform.position.y, eye.transform.position.z), Quaternion.identity);
                // This can be moved to the projectile controller, but to reduce latency and resource expense let it here
                if(PlayerPrefs.GetInt("Sound_SFX")==1)
                {
                    GetComponent<AudioSource>().Play();
                }
            }
        }
    }

    IEnumerator MoveToRandomPos ()
	{
		moving = true;
        
        // Follow player
        float distPlayer = Vector3.Distance(player.transform.position, this.transform.position);
        Vector3 referencePos = player.transform.position;
        // For example, with MaxDistancePlayer 10, a player 12 units away centres the leg on the
        // spawn point. A player 8 units away centres it on the player, so the enemy closes in.
        if(distPlayer > MaxDistancePlayer)
        {
            referencePos = originalPos;
        }

        // Offsets in tenths, from -patrolArea up to patrolArea-0.1.
        float randomPosX = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
        float randomPosZ = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
        // Height stays at the current y. Each axis is clamped to -1..limit, so a computed x of
        // -4.2 becomes -1.
        destination = new Vector3(Mathf.Min(limitX,Mathf.Max(-1, referencePos.x+randomPosX)), this.transform.position.y, Mathf.Min(limitZ, Mathf.Max(-1,referencePos.z+randomPosZ)));
        
        // The leg ends within 0.1 units of the destination, or when CheckVisibility clears moving.
        while (Vector3.Distance(this.transform.position, destination) > 0.1f && moving)
        {
            float speedMove = moveSpeed * Time.deltaTime;
            this.transform.position = Vector3.MoveTowards(this.transform.position, destination, speedMove);
            yield return null;
        }

        // Clearing moving lets FixedUpdate start the next leg.
        moving = false;
    }
}
