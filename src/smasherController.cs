/*
 * Moves a block enemy across the floor one footprint at a time: it lifts to maxHeight, glides over
 * a randomly chosen neighbouring area whose two corners are floor tiles, then slams down and
 * raises dust. Start schedules LoadDelayed, which reads the tile list and starts the endless
 * doStep loop, and spawns a shadow. Update keeps the shadow under the block, and OnDestroy removes
 * it. Update also hides the block beyond 20 units, sets isVisible, which doStep polls to pause,
 * and fades the block's alpha with height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class smasherController : MonoBehaviour
{
    public float minHeight = 0.54f;
    public float maxHeight = 2.5f;
    public float moveSpeed = 0.5f;
    public float delayBeforeDown = 1f;
    public float delayBeforeUp = 1f;
    public GameObject smasherDust;
    public GameObject shadow;
    private float dustDestroyDelay = 2.1f;
    List<TilePos> allTiles = new List<TilePos>();
    private bool isVisible = true;
    void Start()
    {
        if (Core.MySkin() == SkinsNames.Timelapse) {
            moveSpeed *= 1.25f;
            delayBeforeDown *= 1.25f;
            delayBeforeUp *= 1.25f;
        }
        
        // The tile list is read half a second later; until then allTiles is empty and doStep has
        // not started.
        Invoke("LoadDelayed", 0.5f);

        // The shadow stays at a fixed height; only its x and z follow the block.
        sdw = Instantiate(shadow, new Vector3(transform.position.x, -0.475f, transform.position.z), shadow.transform.rotation);
        
        player = GameObject.FindGameObjectWithTag("Player");
    }

    void LoadDelayed()
    {
        allTiles = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions;
        StartCoroutine(doStep());
    }

    void OnDestroy()
    {
        Destroy(sdw);
    }
    
    private float prevHeight = 0f;
    private float prevX = 0f;
    private float prevZ = 0f;
    private GameObject sdw;
    private GameObject player;
    void Update()
    {
        if (Vector3.Distance(player.transform.position, transform.position) > 20)
        {
            isVisible = false;
            GetComponent<Renderer>().enabled = false;
            return;
        }
        
        GetComponent<Renderer>().enabled = true;
        isVisible = true;
        
        // Alpha is recomputed only when the height changed. currentPer is the height as a
        // percentage of the min–max range. With the defaults, y 2.5 gives 100 and hits the alpha
        // floor of 35, y 0.54 gives 0 and full 255, and y 1.52 gives 50 and 127.
        if(prevHeight!=this.transform.position.y) {
            Color32 col = GetComponent<Renderer>().material.color;
            float currentPer = (this.transform.position.y - minHeight) / ((maxHeight - minHeight) / 100);
            col.a = (byte) Mathf.Max(35, (int) ((100 - currentPer) * 2.55f));
            GetComponent<Renderer>().material.color = col;
            prevHeight = this.transform.position.y;
        }

        // The shadow is moved only when x or z changed since the last frame.
        if (prevX != transform.position.x || prevZ != transform.position.z) {
            prevX = transform.position.x;
            prevZ = transform.position.z;
            sdw.transform.position = new Vector3(prevX, sdw.transform.position.y, prevZ);
        }
    }

    IEnumerator doStep() {
        while (true)
        {
            // isVisible is set only by Update; the step sequence pauses here and in each of the
            // three movement loops while the player is far.
            while (!isVisible)
            {
                yield return new WaitForSeconds(0.5f);
            }
            
            bool choosedPos = false;
            int attempts = 0;
            Vector3 target = new Vector3();
            // Up to 500 random tries pick one of four directions, one full localScale step away,
            // at maxHeight.
            while (!choosedPos && attempts < 500) {
                int rand = Random.Range(0, 4);
                if (rand == 0) {
                    target = new Vector3(this.transform.position.x, maxHeight, this.transform.position.z - this.transform.localScale.z);
                }
                if (rand == 1) {
                    target = new Vector3(this.transform.position.x + this.transform.localScale.x, maxHeight, this.transform.position.z);
                }
                if (rand == 2) {
                    target = new Vector3(this.transform.position.x, maxHeight, this.transform.position.z + this.transform.localScale.z);
                }
                if (rand == 3) {
                    target = new Vector3(this.transform.position.x - this.transform.localScale.x, maxHeight, this.transform.position.z);
                }

                attempts++;
                // After the -0.5 shift, the check below requires both opposite corners, target
                // minus and plus half the scale, to be tile positions, matched with exact float
                // equality. Example with scale 1 at x 3.5, z 2.5 heading +x: the target becomes
                // (4, 2), the corners checked are (3.5, 1.5) and (4.5, 2.5), and the block later
                // lands at (4.5, 2.5).
                target = new Vector3(target.x - 0.5f, target.y, target.z - 0.5f);
                choosedPos = allTiles.Exists(t => t.x == (target.x - this.transform.localScale.x / 2) && t.z == (target.z - this.transform.localScale.z / 2)) && allTiles.Exists(t => t.x == (target.x + this.transform.localScale.x / 2) && t.z == (target.z + this.transform.localScale.z / 2));
            }
            
            if (choosedPos) {

                Vector3 elevate = new Vector3(this.transform.position.x, maxHeight, this.transform.position.z);

                // A Lerp by moveSpeed * deltaTime covers a fixed share of the remaining distance
                // each frame, so the rise slows near the top. The assignment after the loop snaps
                // the block into place once it is within 0.05.
                while (Vector3.Distance(this.transform.position, elevate) > 0.05f) {
                    while (!isVisible) {
                        yield return new WaitForSeconds(0.5f);
                    }

                    this.transform.position = Vector3.Lerp(this.transform.position, elevate, moveSpeed * Time.deltaTime);
                    yield return null;
                }

                this.transform.position = elevate; 

                // The glide keeps the current height and undoes the -0.5 shift to reach the
                // target's centre.
                elevate = new Vector3(target.x + 0.5f, this.transform.position.y, target.z + 0.5f);

                while (Vector3.Distance(this.transform.position, elevate) > 0.05f) {
                    while (!isVisible) {
                        yield return new WaitForSeconds(0.5f);
                    }

                    this.transform.position = Vector3.Lerp(this.transform.position, elevate, moveSpeed * Time.deltaTime);
                    yield return null;
                }

                this.transform.position = elevate;

                yield return new WaitForSeconds(delayBeforeDown);

                elevate = new Vector3(target.x + 0.5f, minHeight, target.z + 0.5f);

                while (Vector3.Distance(this.transform.position, elevate) > 0.05f) {
                    while (!isVisible) {
                        yield return new WaitForSeconds(0.5f);
                    }

                    // The drop uses MoveTowards at 3.5 times moveSpeed, a constant speed that
                    // cannot overshoot minHeight, unlike the easing rise.
                    this.transform.position = Vector3.MoveTowards(this.transform.position, elevate, moveSpeed * 3.5f * Time.deltaTime);
                    yield return null;
                }

                this.transform.position = elevate;
                // Dust appears at a fixed height under the landing point and is removed after
                // dustDestroyDelay, 2.1 s.
                if (smasherDust != null) {
                   GameObject dust = Instantiate(smasherDust, new Vector3(elevate.x, -0.25f, elevate.z), smasherDust.transform.rotation);
                   StartCoroutine(DestroyDust(dust));
                }

                yield return new WaitForSeconds(delayBeforeUp);
            } else {
                // With no valid neighbour after 500 tries, which includes an empty tile list, the
                // smasher removes itself, and OnDestroy then removes its shadow.
                Destroy(this.gameObject);
                yield break;
            }
        }
    }

    IEnumerator DestroyDust(GameObject dust) {
        yield return new WaitForSeconds(dustDestroyDelay);
        Destroy(dust);
    }

}
