/*
 * Drives an enemy that wanders around its spawn point and, each cycle, electrifies random floor
 * tiles nearby and then fires a projectile. Start reads the floor tile list for both tile targets
 * and movement limits. FixedUpdate starts a MoveToRandomPos leg whenever the moving flag is clear.
 * CheckVisibility runs every 0.5s: when the player is over 20 units away it clears isVisible and
 * moving, ending the current leg and the attack loop at its next check, and it restarts the loop
 * when the player returns within range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class boltController : MonoBehaviour
{
    public float shotPeriodicity = 5f;
    public float minDistancePlayer = 3f;
    public float patrolArea = 10f;
    public float moveSpeed = 10f;
    public float avoidStep = -0.01f;        
    public float avoidSpeed = 25f; 
    public int electricTilesQty = 5;

    public GameObject projectile;
    public GameObject electricTile;

    private List<TilePos> tilesPositions = new List<TilePos>();
    private float limitX = 200f;
    private float limitZ = 200f;
    private bool isVisible = true;

    private GameObject player;
    private bool moving = false;   
    private Vector3 destination;
    private Vector3 originalPos;

    private bool canAttack = false;

    // Start is called before the first frame update
    void Start()
    {
        // level modding
        if(Core.MySkin() == SkinsNames.Timelapse)
        {
            // The Timelapse skin slows this enemy: 5s between attacks becomes 6.25s, and speed 10
            // becomes 7.5.
            shotPeriodicity *= 1.25f;
            moveSpeed *= 0.75f;
        }

        // characters
        originalPos = this.transform.position;
        player = GameObject.FindGameObjectWithTag("Player");

        // shot
        StartCoroutine (PeriodicShot());
        // electric path        
        tilesPositions = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions;
        // Each limit is one unit past the largest tile coordinate; MoveToRandomPos clamps
        // destinations to -1..limit on each axis.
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
    /// A cycle lasts shotPeriodicity in total: shotPeriodicity - 2 seconds of waiting, then the
    /// tiles, then 2 more seconds before the projectile. The default 5 gives 3s plus 2s.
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
            yield return new WaitForSeconds (shotPeriodicity - 2f);

            //  Electric tiles
            for(int i = 0; i < electricTilesQty; i++)
            {
                // Keeps tiles inside the square of half-width patrolArea around the spawn point.
                // For example, with originalPos.x 5 and patrolArea 10, x runs from -5 to 15.
                List<TilePos> nearTiles = tilesPositions.Where(t=>(t.x>= originalPos.x-patrolArea && t.x<= originalPos.x+patrolArea && t.z>= originalPos.z-patrolArea && t.z<= originalPos.z+patrolArea)).ToList();
                // nearTiles must hold at least one tile; Random.Range(0, Count) returns an index
                // from 0 to Count-1. The picks are independent, so one tile can be chosen more
                // than once.
                TilePos randomElectricTile = nearTiles[Random.Range(0,nearTiles.Count)];
                Instantiate(electricTile, new Vector3(randomElectricTile.x, -0.47f, randomElectricTile.z), electricTile.transform.rotation);                    
            }                

            yield return new WaitForSeconds (2f);
            // Projectile
            if(projectile != null)
            {                    
                // The projectile starts at this enemy's current position, not at its spawn point.
                Instantiate(projectile, new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z), Quaternion.identity);
            }
        }
    }

    IEnumerator MoveToRandomPos ()
	{
		moving = true;
        
        // Offsets in tenths: 10 * 10 = 100, a range of -100..99, then /10, so -10..9.9.
        float randomPosX = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
        float randomPosZ = (Random.Range((int)(patrolArea*10)*-1, (int)(patrolArea*10)))/10f;
        // Height stays at the current y, so movement is horizontal. Each axis is clamped to
        // -1..limit: originalPos.x 5 with an offset of -8.3 gives -3.3, which is raised to -1.
        destination = new Vector3(Mathf.Min(limitX,Mathf.Max(-1,originalPos.x+randomPosX)), this.transform.position.y, Mathf.Min(limitZ, Mathf.Max(-1,originalPos.z+randomPosZ)));
        
        while (Vector3.Distance(this.transform.position, destination) > 0.1f && moving)
        {
            // Distance per frame: speed 10 over a 0.02s frame moves 0.2 units. MoveTowards stops
            // at the destination rather than passing it.
            float speedMove = moveSpeed * Time.deltaTime;
            this.transform.position = Vector3.MoveTowards(this.transform.position, destination, speedMove);
            yield return null;
        }

        moving = false;
    }
}
