/*
 * Drives an enemy that wanders around its spawn point. When it has a bomb prefab and a positive
 * bomb count, it also throws bursts of bombs with random impulses. FixedUpdate starts a
 * MoveToRandomPos leg whenever moving is clear. CheckVisibility runs every 0.5s: it clears
 * isVisible and moving when the player is over 20 units away, which ends the current leg and the
 * bombing loop at its next check, and restarts the loop when the player is back within 20.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class fireController : MonoBehaviour
{
    public int bombsQty = 6;
    public int bombImpulse = 120;
    public float shotPeriodicity = 5f;
    public float minDistancePlayer = 2.5f;
    public float patrolArea = 10f;
    public float moveSpeed = 10f;
    public float avoidStep = -0.01f;        
    public float avoidSpeed = 25f; 

    public GameObject bomb;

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
            // The Timelapse skin turns 5s between bursts into 6.25s and speed 10 into 7.5.
            shotPeriodicity *= 1.25f;
            moveSpeed *= 0.75f;
        }

        originalPos = this.transform.position;
        originalHeight = this.transform.position.y;
        player = GameObject.FindGameObjectWithTag("Player");
        // Bombing runs only with a prefab and a positive count, here and when CheckVisibility
        // restarts the loop.
        if(bomb != null && bombsQty > 0)
        {
            // shot
            StartCoroutine (PeriodicShot());
        }

        // Each limit is one past the largest tile coordinate and is used to clamp movement
        // destinations.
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
                if(bomb != null && bombsQty > 0)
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
            StartCoroutine (MoveToRandomPos());
        }       
    }


    /// <summary>
    /// A cycle lasts shotPeriodicity plus 0.2s per bomb: 5 + 6 x 0.2 = 6.2s with the defaults.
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

            //  Bombs
            for(int i = 0; i < bombsQty; i++)
            {
                GameObject instantiatedBomb = Instantiate(bomb, new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z), bomb.transform.rotation);
                // Integer division applies here. With bombImpulse 120, x and z come from
                // Random.Range(-120,120)/10, giving -12..11, and y comes from
                // Random.Range(0,30)/10, giving 0..2, so bombs fly outward and slightly upward.
                instantiatedBomb.GetComponent<Rigidbody>().AddForce(Random.Range(-bombImpulse,bombImpulse)/10, Random.Range(0,bombImpulse/4)/10, Random.Range(-bombImpulse,bombImpulse)/10, ForceMode.Impulse);
                yield return new WaitForSeconds (0.2f);
            }
        }
    }

    IEnumerator MoveToRandomPos ()
	{
		moving = true;
        
        // Offsets in tenths, from -patrolArea up to patrolArea-0.1.
        float randomPosX = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
        float randomPosZ = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;

        // Height stays at the current y. Each axis is clamped to -1..limit: originalPos.z 3 with
        // an offset of -7.5 gives -4.5, which is raised to -1.
        destination = new Vector3(Mathf.Min(limitX,Mathf.Max(-1,originalPos.x+randomPosX)), this.transform.position.y, Mathf.Min(limitZ, Mathf.Max(-1,originalPos.z+randomPosZ)));
        
        // The leg ends within 0.1 units of the destination, or when CheckVisibility clears moving.
        // Each frame moves at most moveSpeed times deltaTime.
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
