/*
 * Moves a repair bot tile by tile across the floor grid. It keeps its heading when it can, turns
 * toward a neighbouring tile that reports needHeal, and repairs the tile it lands on when that
 * tile's quality is below its points value. Update drives the cycle: it waits while the bot is
 * repairing or moving, then FindNextTile picks a neighbour and starts goTo. goTo glides there and
 * may start repairing, whose timed progress bar ends with TileHealed. Neighbour lookups compare
 * exact float positions with the floor engine's lists, so the bot must sit exactly on tile
 * coordinates.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class repairerController : MonoBehaviour
{
    public float repairDuration = 3f;
    public float speed = 1f;
    public float smoothSpeed = 2.5f;
    List<TilePos> tilesPositions = new List<TilePos>();
    List<GameObject> allTiles = new List<GameObject>();
    public GameObject canvas;
    
    public Image repairProgress;
    
    bool isMoving = true;
    /// <summary>
    /// Heading code used by FindNextTile: 1 moves to z - tileSize, 2 to x - tileSize, 3 to z +
    /// tileSize, and 4 to x + tileSize.
    /// </summary>
    int lastDirection = 1;
    private float tileSize = 1f;

    void Start()
    {
        if (Core.MySkin() == SkinsNames.Timelapse) {
            repairDuration *= 1.25f;
            speed *= 1.25f;
        }
        // Random.Range with int bounds excludes the upper bound, so the first heading is 1 to 4.
        lastDirection = Random.Range(1,5);
        canvas.SetActive(false);
        // Both lists come from the floor engine; the tile lookups in FindNextTile assume every
        // listed position has a tile object with the same x and z.
        this.tilesPositions = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions;
        this.allTiles = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().allTiles;
        // Casting to int truncates toward zero, so a spawn at (3.6, y, 2.2) first glides to (3, y,
        // 2). Neighbour checks then step from there by tileSize.
        nextPos = new Vector3((int)this.transform.position.x, this.transform.position.y, (int)this.transform.position.z);
        tileSize = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().cubeScale;
        // goTo runs up to its first yield here. It does not use player, which is looked up on the
        // next line, before the first Update.
        StartCoroutine(goTo());
        player = GameObject.FindGameObjectWithTag("Player");
    }

    private Vector3 nextPos; 
    bool isRepairing = false;
    tileController tileRepairing;
    /// <summary>
    /// Time.time at which the current repair began; repairing measures progress from it.
    /// </summary>
    float repairStarted = 0;
    /// <summary>
    /// Heading being tried during one FindNextTile search; it rotates through 1 to 4.
    /// </summary>
    int searchPos = 0;

    private bool isDead = false;
    
    private Vector3 lastMovePos;

    private GameObject player;
    
    void Update()
    {
        // isDead is checked first because the canvas child is destroyed on death and would
        // otherwise be touched below.
        if (isDead)
        {
            return;
        }

        // Beyond 20 units the bot is hidden and stops choosing moves, but a goTo or repairing
        // coroutine that is already running keeps going.
        if (Vector3.Distance(player.transform.position, transform.position) > 20)
        {
            GetComponent<Renderer>().enabled = false;
            return;
        }

        GetComponent<Renderer>().enabled = true;
        
        canvas.transform.LookAt(Camera.main.transform);

        if (isRepairing) {
            return;
        }

        if (isMoving)
        {
            // If the position has not changed since the previous frame, movement is treated as
            // finished, alongside goTo clearing the same flag.
            if (transform.position == lastMovePos)
            {
                isMoving = false;
            }

            lastMovePos = transform.position;

            return;
        }
        
        // Each search starts from the last heading, so the bot keeps going straight when it can.
        searchPos = lastDirection;

        FindNextTile();
    }

    void FindNextTile()
    {
        // Each helper returns the neighbour's position at the bot's height, or null when no tile
        // exists there.
        Vector3? posLeft = leftExist();
        Vector3? posTop = topExist();
        Vector3? posRight = rightExist();
        Vector3? posBottom = downExist();
    
        // First() throws if a listed position has no tile object at the same x and z, so the two
        // floor engine lists must agree.
        bool needsLeft = posLeft.HasValue && allTiles.Where(t => t.transform.position.x == posLeft.Value.x && t.transform.position.z == posLeft.Value.z).First().GetComponent<tileController>().needHeal;
        bool needsTop = posTop.HasValue && allTiles.Where(t => t.transform.position.x == posTop.Value.x && t.transform.position.z == posTop.Value.z).First().GetComponent<tileController>().needHeal;
        bool needsRight = posRight.HasValue && allTiles.Where(t => t.transform.position.x == posRight.Value.x && t.transform.position.z == posRight.Value.z).First().GetComponent<tileController>().needHeal;
        bool needsBottom = posBottom.HasValue && allTiles.Where(t => t.transform.position.x == posBottom.Value.x && t.transform.position.z == posBottom.Value.z).First().GetComponent<tileController>().needHeal;
    
        // First pass: move in the current search direction only if that neighbour needs healing.
        if (searchPos == 1 && posLeft.HasValue && needsLeft)
        {
            nextPos = posLeft.Value;
            StartCoroutine(goTo());
            lastDirection = searchPos;
            return;
        }
        
        if (searchPos == 2 && posTop.HasValue && needsTop)
        {
            nextPos = posTop.Value;
            StartCoroutine(goTo());
            lastDirection = searchPos;
            return;
        }
        
        if (searchPos == 3 && posRight.HasValue && needsRight)
        {
            nextPos = posRight.Value;
            StartCoroutine(goTo());
            lastDirection = searchPos;
            return;
        }
        
        if (searchPos == 4 && posBottom.HasValue && needsBottom)
        {
            nextPos = posBottom.Value;
            StartCoroutine(goTo());
            lastDirection = searchPos;
            return;
        }
    
        // Second pass, only when no neighbour needs healing: take any existing neighbour in the
        // current direction.
        if (!needsLeft && !needsTop && !needsRight && !needsBottom)
        {
            if (searchPos == 1 && posLeft.HasValue)
            {
                nextPos = posLeft.Value;
                StartCoroutine(goTo());
                lastDirection = searchPos;
                return;
            }
            
            if (searchPos == 2 && posTop.HasValue)
            {
                nextPos = posTop.Value;
                StartCoroutine(goTo());
                lastDirection = searchPos;
                return;
            }
            
            if (searchPos == 3 && posRight.HasValue)
            {
                nextPos = posRight.Value;
                StartCoroutine(goTo());
                lastDirection = searchPos;
                return;
            }
            
            if (searchPos == 4 && posBottom.HasValue)
            {
                nextPos = posBottom.Value;
                StartCoroutine(goTo());
                lastDirection = searchPos;
                return;
            }
        }
    
        // With no neighbour at all the bot stays where it is; otherwise the search rotates 1..4
        // and recurses until it reaches a direction that has one.
        if (!posLeft.HasValue && !posTop.HasValue && !posRight.HasValue && !posBottom.HasValue)
            return;

        // Otherwise rotate and recurse. Example: heading 1 with an intact left tile and a damaged
        // top tile fails both passes at 1, moves on to 2, and takes the top tile, which becomes
        // the new heading. With any neighbour present, the search ends within four calls, at the
        // first damaged neighbour or, if none is damaged, at the first existing one.
        searchPos++;
        if (searchPos > 4)
        {
            searchPos = 1;
        }
    
        FindNextTile();
    }

    IEnumerator goTo()
    {
        isMoving = true;

        // lerpTime is fixed from the frame in which goTo starts, so every frame closes the same
        // fraction of the remaining gap. With deltaTime 0.02 and smoothSpeed 2.5, the bot closes
        // 5% per frame and slows as it nears the tile.
        float lerpTime = Mathf.Clamp(Time.deltaTime * smoothSpeed, 0f, 1f);
    
        // Only x and z are compared, since nextPos always carries the bot's current height.
        while (Mathf.Abs(transform.position.x - nextPos.x) > 0.03f || Mathf.Abs(transform.position.z - nextPos.z) > 0.03f)
        {
            if (isDead)
            {
                yield break;
            }

            transform.position = Vector3.Lerp(transform.position, nextPos, lerpTime);
        
            if (Mathf.Abs(transform.position.x - nextPos.x) < 0.03f && Mathf.Abs(transform.position.z - nextPos.z) < 0.03f)
            {
                // Snapping makes the position exactly equal to the tile coordinates, which the
                // exact comparisons in the neighbour checks and the tile lookup below need.
                // Without the snap, the lerp would leave a tiny residual.
                transform.position = nextPos;
            }
        
            yield return null;
        }
    
        isMoving = false;
    
        // A repair starts only on a tile object at exactly this x and z, and only when myQuality +
        // 1 is below pointsValue. For example, quality 3 with pointsValue 5 qualifies, but quality
        // 4 does not.
        if (allTiles.Exists(t => t.transform.position.x == transform.position.x && t.transform.position.z == transform.position.z))
        {
            var tileController = allTiles.Where(t => t.transform.position.x == transform.position.x && t.transform.position.z == transform.position.z).First().GetComponent<tileController>();

            if (tileController.myQuality + 1 < tileController.pointsValue) {
                tileRepairing = tileController;
                // isRepairing makes Update return early until repairing finishes.
                isRepairing = true;
                StartCoroutine(repairing());
            }
        }
    }
   
    // Coroutine to handle the repair progress
    IEnumerator repairing()
    {
        repairProgress.fillAmount = 0;

        repairStarted = Time.time;
   
        canvas.SetActive(true);
        
        while (Time.time - repairStarted < repairDuration)
        {
            // On death the coroutine stops without healing; Update checks isDead before it reads
            // isRepairing.
            if (isDead)
            {
                yield break;
            }

            // Progress is elapsed time over repairDuration, clamped to 0–1. With repairDuration 3,
            // a bar 1.5 s in is half filled.
            float tileScale = Mathf.Min(1, Mathf.Max(0, (Time.time - repairStarted)/repairDuration));
            
            repairProgress.fillAmount = tileScale;

            yield return null;
        }
        
        // The tile is healed only after the full duration, and then the bot is released to search
        // again.
        tileRepairing.TileHealed();
        isRepairing = false;
        canvas.SetActive(false);
    }

    /// <summary>
    /// Heading 1: the tile at z - tileSize, matched exactly on x and z.
    /// </summary>
    Vector3? leftExist() {

        if (tilesPositions.Exists(t => t.x == this.transform.position.x && t.z == this.transform.position.z - tileSize)) {
            return new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - tileSize);
        }

        return null;
    }

    /// <summary>
    /// Heading 2: the tile at x - tileSize.
    /// </summary>
    Vector3? topExist() {
        if (tilesPositions.Exists(t => t.x == this.transform.position.x - tileSize && t.z == this.transform.position.z)) {
            return new Vector3(this.transform.position.x - tileSize, this.transform.position.y, this.transform.position.z);
        }

        return null;
    }

    /// <summary>
    /// Heading 3: the tile at z + tileSize.
    /// </summary>
    Vector3? rightExist() {
        if (tilesPositions.Exists(t => t.x == this.transform.position.x && t.z == this.transform.position.z + tileSize)) {
            return new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + tileSize);
        }

        return null;
    }

    /// <summary>
    /// Heading 4: the tile at x + tileSize.
    /// </summary>
    Vector3? downExist() {
        if (tilesPositions.Exists(t => t.x == this.transform.position.x + tileSize && t.z == this.transform.position.z)) {
            return new Vector3(this.transform.position.x + tileSize, this.transform.position.y, this.transform.position.z);
        }

        return null;
    }
    
    
       void OnCollisionEnter(Collision collision)
        {
            // Both layer 11 objects and the player kill the bot.
            if (collision.gameObject.layer == 11 || collision.gameObject.tag == "Player")
            {
                // Setting isDead first stops Update and both coroutines, which check it every
                // frame, from using the destroyed canvas or healing a tile.
                isDead = true;
                
                Destroy(this.transform.Find("Canvas").gameObject);
                Destroy(this.transform.Find("waves").gameObject);
                
                // With the collider off, later collisions cannot run this handler again. The
                // object lingers hidden for 1.5 s, so the AudioSource on it can play the sound.
                GetComponent<SphereCollider>().enabled = false;
                GetComponent<Renderer>().enabled = false;
                
                // Sound plays only when the Sound_SFX preference is exactly 1.
                if (PlayerPrefs.GetInt("Sound_SFX") == 1)
                {
                    GetComponent<AudioSource>().Play();
                }
                
                Destroy(this.gameObject, 1.5f);
            }
        }
    
}
