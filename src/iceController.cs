/*
 * Drives an enemy that wanders around its spawn point. When both effect prefabs are set, it
 * strikes random floor points: a warning marker appears, its sound plays 2.1s later, and the
 * explosion lands 0.9s after that on the same spot. Update starts a MoveToRandomPos leg whenever
 * moving is clear. CheckVisibility runs every 0.5s: it clears isVisible and moving when the player
 * is over 20 units away, and restarts the strike loop when the player comes back within 20.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class iceController : MonoBehaviour
{
    public float shotPeriodicity = 5f;
    public float minDistancePlayer = 2.5f;
    public float patrolArea = 10f;
    public float moveSpeed = 10f;
    public float avoidStep = -0.01f;        
    public float avoidSpeed = 25f; 

    public GameObject adviceEffect;
    public GameObject explosionEffect;

    private float limitX = 200f;
    private float limitZ = 200f;
    private bool isVisible = true;

    private GameObject player;
    private float originalHeight;
    private bool moving = false;   
    private Vector3 destination;
    private Vector3 originalPos;

    private bool canAttack = false;

    // Start is called before the first frame update
    void Start()
    {
        if(Core.MySkin() == SkinsNames.Timelapse)
        {
            // The Timelapse skin turns 5s between strikes into 6.25s and speed 10 into 7.5.
            shotPeriodicity *= 1.25f;
            moveSpeed *= 0.75f;
        }

        originalPos = this.transform.position;
        originalHeight = this.transform.position.y;
        player = GameObject.FindGameObjectWithTag("Player");

        // shot
        if(explosionEffect != null && adviceEffect != null)
        {
            StartCoroutine (PeriodicShot());
        }

        // Each limit is one past the largest tile coordinate; the limits clamp movement
        // destinations only.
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
                if(explosionEffect != null && adviceEffect != null)
                    StartCoroutine (PeriodicShot());
            }        
        }
    }

    void Update ()
    {
        if(!isVisible) return;

        // Move randomly      
        if(!moving)
        {
            // MoveToRandomPos sets moving before its first yield, so this per-frame check does not
            // start a second leg.
            StartCoroutine (MoveToRandomPos());
        }       
    }


    /// <summary>
    /// A cycle lasts shotPeriodicity plus 3s of warning: 5 + 2.1 + 0.9 = 8s with the default.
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
            // Shot advice
            float randomShotX = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
            float randomShotZ = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
            // The target lies within patrolArea of the spawn point. Unlike the movement
            // destination, it is not clamped to the floor limits.
            Vector3 shotPos = new Vector3(originalPos.x+randomShotX, -0.479f, originalPos.z+randomShotZ);
            GameObject advice = Instantiate(adviceEffect, shotPos, adviceEffect.transform.rotation);
            // The marker lingers 0.35s past the blast, overlapping it so no frame is empty. Its end
            // is set here, so it also goes when this enemy is hidden or removed before the blast.
            Destroy (advice.gameObject, 2.1f + 0.9f + 0.35f);
            yield return new WaitForSeconds (2.1f);
            if(PlayerPrefs.GetInt("Sound_SFX")==1)
            {
                // The sound plays from the marker's own AudioSource, and only when Sound_SFX is 1.
                advice.GetComponent<AudioSource>().Play();
            }
            yield return new WaitForSeconds (0.9f);
            // The explosion uses the saved shotPos, so it lands where the marker was placed even
            // if this enemy has moved since.
            Instantiate(explosionEffect, shotPos, explosionEffect.transform.rotation);
        }
    }

    IEnumerator MoveToRandomPos ()
	{
		moving = true;
        
        float randomPosX = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
        float randomPosZ = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
        // Height stays at the current y. Each axis is clamped to -1..limit: x 2 with an offset of
        // -9.0 gives -7, which is raised to -1.
        destination = new Vector3(Mathf.Min(limitX,Mathf.Max(-1,originalPos.x+randomPosX)), this.transform.position.y, Mathf.Min(limitZ, Mathf.Max(-1,originalPos.z+randomPosZ)));
        
        // The leg ends within 0.1 units of the destination, or when CheckVisibility clears moving.
        while (Vector3.Distance(this.transform.position, destination) > 0.1f && moving)
        {
            float speedMove = moveSpeed * Time.deltaTime;
            this.transform.position = Vector3.MoveTowards(this.transform.position, destination, speedMove);
            yield return null;
        }

        // Clearing moving lets Update start the next leg.
        moving = false;
    }
}
