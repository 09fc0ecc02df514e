/*
 * Drives a turret enemy that patrols around its spawn point and fires four projectiles at a fixed
 * interval while the player is within 20 units. Start reads the floor extent, starts the shooting
 * coroutine, and schedules a half-second visibility poll and a delayed attack unlock. Update
 * starts one movement coroutine at a time, guarded by the moving flag. CheckVisibility deactivates
 * the object when the player is far and, when the player comes back, reactivates it and restarts
 * shooting.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class protonController : MonoBehaviour
{
    public float shotPeriodicity = 5f;  // Periodicity of shots in seconds
    public GameObject projectile;  // Assign the projectile prefab in the inspector
    public float minDistancePlayer = 2.5f;
    public float patrolArea = 10f;
    public float moveSpeed = 10f;
    public float avoidStep = -0.01f;
    public float avoidSpeed = 25f;
    public float projectileSpeed = 3.5f;
    private GameObject player;
    private float originalHeight;
    private bool moving = false;
    private float limitX = 200f;
    private float limitZ = 200f;
    private Vector3 destination;
    private bool isVisible = true;
    private Vector3 originalPos;

    void Start()
    {
        // Timelapse skin slows the turret: 25% longer between shots and 25% slower movement; each
        // projectile slows itself by 25% too.
        if (Core.MySkin() == SkinsNames.Timelapse) {
            shotPeriodicity *= 1.25f;
            moveSpeed *= 0.75f;
        }  
        // Patrol destinations are offsets from this spawn position, so repeated moves do not drift
        // away from it.
        originalPos = this.transform.position;
        originalHeight = transform.position.y;
        player = GameObject.FindGameObjectWithTag("Player");
        if (projectile != null)
        {
            StartCoroutine(PeriodicShot());
        }
        // Destinations are clamped between -1 and the largest tile x or z plus one, which keeps
        // the turret over the floor grid. An empty tile list makes Max throw here.
        limitX = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions.Max(t => t.x) + 1;
        limitZ = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions.Max(t => t.z) + 1;
        InvokeRepeating("CheckVisibility", 0f, 0.5f);
        Invoke("AllowShot", 2.5f);
    }
    private bool canAttack = false;
    private void AllowShot() {
        canAttack = true;
    }

    private void CheckVisibility()
    {
        if (Vector3.Distance(player.transform.position, transform.position) > 20)
        {
            // Deactivating the object stops its running coroutines, so moving is cleared first.
            // Otherwise moving would still be true after reactivation, and Update would never
            // start a new patrol.
            moving = false;
            isVisible = false;
            gameObject.SetActive(false);
        }
        else
        {
            if (!isVisible)
            {
                isVisible = true;
                gameObject.SetActive(true);
                // The shooting coroutine ended with the deactivation, so it is restarted here.
                // Patrolling resumes by itself in Update because moving is already false.
                if (projectile != null)
                    StartCoroutine(PeriodicShot());
            }
        }
    }

    void Update()
    {
        if (!isVisible)
        {
            return;
        }
        
        if (moving)
        {
            return;
        }

        // The coroutine sets moving before its first yield, so the flag is true by the next frame
        // and only one movement coroutine runs at a time.
        StartCoroutine(MoveToRandomPos());
    }

    // Coroutine to handle periodic shooting
    IEnumerator PeriodicShot()
    {
        while (true)
        {
            // Visibility is checked only here, once per cycle; a deactivation during a wait ends
            // the coroutine anyway.
            if (!isVisible)
            {
                yield break;
            }
            
            // Until AllowShot has run, each cycle waits an extra half second before the normal
            // interval. With the default 5 s interval, the first volley comes 5.5 s after spawn,
            // after the 2.5 s unlock.
            if (!canAttack) {
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(shotPeriodicity);

            // Four copies spawn at the turret's position, one per direction mode, and all get the
            // same projectileSpeed.
            GameObject obj1 = Instantiate(projectile, transform.position, Quaternion.identity);
            GameObject obj2 = Instantiate(projectile, transform.position, Quaternion.identity);
            GameObject obj3 = Instantiate(projectile, transform.position, Quaternion.identity);
            GameObject obj4 = Instantiate(projectile, transform.position, Quaternion.identity);
            
            obj1.GetComponent<projectileController>().mode = ProjectileMode.Left;
            obj2.GetComponent<projectileController>().mode = ProjectileMode.Top;
            obj3.GetComponent<projectileController>().mode = ProjectileMode.Right;
            obj4.GetComponent<projectileController>().mode = ProjectileMode.Bottom;
            
            obj1.GetComponent<projectileController>().speed = projectileSpeed;
            obj2.GetComponent<projectileController>().speed = projectileSpeed;
            obj3.GetComponent<projectileController>().speed = projectileSpeed;
            obj4.GetComponent<projectileController>().speed = projectileSpeed;
        }
    }

    IEnumerator MoveToRandomPos()
    {
        moving = true;
        // Offsets in tenths: patrolArea 10 gives Random.Range(-100, 100) / 10, between -10 and 9.9.
        float offsetX = Random.Range((int) (patrolArea * 10) * -1, (int) (patrolArea * 10)) / 10f;
        float offsetZ = Random.Range((int) (patrolArea * 10) * -1, (int) (patrolArea * 10)) / 10f;
        // Example: originalPos.x 3 with offset -7.5 gives -4.5, which is clamped up to -1. The y
        // value keeps the current height, so the turret moves only in the horizontal plane.
        destination = new Vector3(
            Mathf.Min(limitX, Mathf.Max(-1f, originalPos.x + offsetX)),
            transform.position.y,
            Mathf.Min(limitZ, Mathf.Max(-1f, originalPos.z + offsetZ)));

        // Checking moving lets the patrol stop as soon as the flag is cleared. MoveTowards
        // advances at most moveSpeed units per second and never overshoots the destination.
        while (Vector3.Distance(transform.position, destination) > 0.1f && moving)
        {
            float step = moveSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, destination, step);
            yield return null;
        }
        
        // Clearing the flag lets Update pick a fresh destination on the next frame, so patrolling
        // continues without pause.
        moving = false;
    }

}
