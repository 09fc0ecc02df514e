/*
 * Drives level setup and the transitions between levels for a tile-based stage. InitLevel is the
 * entry point: it clears enemies, starts parallel coroutines that drop the old tiles, shrink
 * leftover items and decorations, slide the player back to the origin, fade the sky and spawn
 * background cubes, then waits for the board to clear before building tile materials, the map and
 * enemies. The current level is read from the "LVL" PlayerPrefs key as a 1-based index into
 * Core.levels, and several coroutines read it again on their own. levelReady stays false from the
 * start of InitLevel until 1.5 seconds after the map is generated.
 */
using Assets.Scripts.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class gameController : MonoBehaviour
{
    /// <summary>
    /// Lerp factor per second used while sliding the player back to the origin.
    /// </summary>
    public float returnPlayerSpeed = 1.2f;
    /// <summary>
    /// Indexed by the same number as backgroundCompatibility; one entry is picked per level as the
    /// base tile colour.
    /// </summary>
    public List<Color> tileColors = new List<Color>();
    /// <summary>
    /// Paired by index with colorsBottom; each index is one top/bottom sky gradient.
    /// </summary>
    public List<Color> colorsTop = new List<Color>();
    public List<Color> colorsBottom = new List<Color>();
    /// <summary>
    /// Each entry is a comma-separated list of sky indices that must not be used with the tile
    /// colour of the same index, for example "0,2" excludes sky pairs 0 and 2.
    /// </summary>
    public List<string> backgroundCompatibility = new List<string>();
    public float skyStep = 0.05f;
    public float colorStep = 0.06f;
    public GameObject pointObject;
    public Material tileBase;
    public backgroundController backController;
    public int levelForced = 1;
    public int tileIndexForced = -1;
    public List<GameObject> enemies = new List<GameObject>();
    public int enemiesDistance = 10;
    public GameObject smasher;
    /// <summary>
    /// One smasher attempt is made for every full block of this many tiles.
    /// </summary>
    public int smasherTiles = 50;
    /// <summary>
    /// Percent chance per attempt; an attempt goes ahead when a roll from 0 to 99 is not above this
    /// value, so 25 gives 26 in 100.
    /// </summary>
    public float smasherChance = 25;

    public int minBackCubes = 5;
    public int maxBackCubes = 15;
    public int minBackCubeSize = 10;
    public int maxBackCubeSize = 50;
    public Material backCubeMat;

    public bool dontUseEnemies;

    private void Awake()
    {
        // Runs in Awake so the level is stored before Start launches InitLevel, which reads it.
        if(levelForced> -1)
            PlayerPrefs.SetInt("LVL", levelForced);
    }

    floorEngine floor;
    tileQualities tiles;
    GameObject player;
    bool forceSmasher;
    // Start is called before the first frame update
    void Start()
    {
        floor = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>();
        tiles = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<tileQualities>();
        player = GameObject.FindGameObjectWithTag("Player");
        StartCoroutine(InitLevel());
    }
    
    /// <summary>
    /// Spawns quantity point objects at one spot and credits the same quantity to the combo
    /// counter.
    /// </summary>
    public void GeneratePoints(int quantity, Vector3 position)
    {
        for (int a = 0; a < quantity; a++)
        {
            Instantiate(pointObject, position, Quaternion.identity);
        }

        GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().AddCombo(quantity);
    }

    public bool levelReady = false;
    /// <summary>
    /// Must run with player and tiles already looked up, since it reads player and tiles and calls
    /// floor; Start guarantees this order.
    /// </summary>
    public IEnumerator InitLevel()
    {
       
        levelReady = false;

        // Enemies are removed at once, unlike tiles and items, which are animated away by the
        // coroutines below.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
        foreach (var ene in enemies)
        {
            Destroy(ene);
        }

        int level = PlayerPrefs.GetInt("LVL");

        int tileRnd = UnityEngine.Random.Range(0, tileColors.Count);
        if (tileIndexForced > -1)
        {
            tileRnd = tileIndexForced;
        }
        // These coroutines run alongside each other; the loop below only waits on tiles and player
        // position, not on sky or back cubes.
        StartCoroutine(DestroyOldTiles());
        StartCoroutine(DestroyObjects());
        StartCoroutine(ReturnPlayerToZero());
        StartCoroutine(SkyTransition(tileRnd));
        StartCoroutine(InitBackCubes());
        float timeWaiting = Time.time;
        // Waits until every tile is gone and the player is back near the origin, giving up after 5
        // seconds so a stuck tile or player cannot block the level.
        while (GameObject.FindGameObjectsWithTag("tile").Length!=0 || (player.transform.position.x > 0.01f || player.transform.position.z > 0.01f))
        {
            yield return null;
            if(Time.time- timeWaiting > 5)
            {
                break;
            }
        }
        // Removes any tile still present after the timeout.
        foreach (var old in GameObject.FindGameObjectsWithTag("tile"))
        {
            Destroy(old.gameObject);
        }
        player.transform.position = new Vector3(0, 0.02f, 0);
        //GENERAERO LOS QUALITIES

        for (int a = 0; a < 5; a++)
        {
            // Builds five shades, each channel raised by colorStep per step; with 0.06 the fifth
            // shade is 0.24 brighter per channel than the base.
            Color newColor = new Color(tileColors[tileRnd].r + colorStep * a, tileColors[tileRnd].g + colorStep * a, tileColors[tileRnd].b + colorStep*a, tileColors[tileRnd].a);
            Material newMat = new Material(tileBase);
            newMat.color = newColor;
            // Quality a needs a + 1 touches, so lighter tiles take more touches.
            tiles.Qualities[a] = new quality { material = newMat, touches = a + 1 };
        }
        // level is 1-based, so level 1 maps to Core.levels[0].
        floor.GenerateProceduralMap(Core.levels[level-1]);
        if(!dontUseEnemies)
            StartCoroutine(GenerateEnemies());

        // Fixed delay before the game panel is shown and input is considered ready.
        yield return new WaitForSeconds(1.5f);
        levelReady = true;
        GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().ShowPanelGame();
    }



    IEnumerator InitBackCubes()
    {
        // Waits longer when items are still shrinking, since DestroyObjects clears decorations
        // only after items are gone.
        yield return new WaitForSeconds(GameObject.FindGameObjectsWithTag("itemsForPlayer").Length!=0? 4.5f : 1);
        int minZ = -100;
        int maxZ = Core.levels[PlayerPrefs.GetInt("LVL")-1].z + 100;
        int minX = -150;
        int maxX = Core.levels[PlayerPrefs.GetInt("LVL")-1].z + 50;
        int minY = -40;
        int maxY = -120;

        // Polls until the old decoration cubes have been shrunk and destroyed, so new ones are not
        // removed by that loop.
        while (GameObject.FindGameObjectsWithTag("decoration").Count() > 0)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Integer Range excludes the maximum, so with 5 and 15 this gives 5 to 14 cubes.
        int dec = UnityEngine.Random.Range(minBackCubes, maxBackCubes);
        // Material is shared by every cube and tinted from the current top sky colour, with alpha
        // 15 out of 255.
        backCubeMat.color = new Color32((byte)Mathf.Min(255, backController.colorUp.r * 1.35f), (byte)Mathf.Min(255, backController.colorUp.g * 1.35f), (byte)Mathf.Min(255, backController.colorUp.b * 1.35f), 15);
        // A single template cube is set up once and then cloned, so each clone inherits renderer
        // settings, tag and rotator.
        GameObject item = GameObject.CreatePrimitive(PrimitiveType.Cube);
        item.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        item.GetComponent<MeshRenderer>().receiveShadows = false;
        item.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        item.GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        item.GetComponent<Renderer>().material = backCubeMat;
        item.tag = "decoration";
        rotateAllAxis rotas = item.AddComponent<rotateAllAxis>();
        rotas.XspeedMax = 1;
        rotas.XspeedMin = 5;
        rotas.YspeedMax = 1;
        rotas.YspeedMin = 5;
        rotas.ZspeedMax = 1;
        rotas.ZspeedMin = 5;
        for (int a = 0; a < dec; a++)
        {
            GameObject cubo = Instantiate(item, new Vector3(0, 0, 0), UnityEngine.Random.rotation);
            cubo.transform.position = new Vector3(UnityEngine.Random.Range(minX, maxX), UnityEngine.Random.Range(minY, maxY), UnityEngine.Random.Range(minZ, maxZ));
            // With defaults, size is a whole number from 10 to 49.
            int size = UnityEngine.Random.Range(minBackCubeSize, maxBackCubeSize);
            // Starts tiny and grows over 2.0 to 5.9 seconds, from Range(20, 60) divided by 10.
            cubo.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            StartCoroutine(ResizeDecoration(cubo, UnityEngine.Random.Range(20, 60)/10f, size));
        }
        // The template itself is removed so only the clones remain.
        Destroy(item);
        yield return null;
    }

    /// <summary>
    /// Scales uniformly from the current x scale to finalSize over duration seconds, then sets the
    /// exact target in case the last frame fell short.
    /// </summary>
    IEnumerator ResizeDecoration(GameObject item, float duration, float finalSize)
    {
        Vector3 startSize = item.transform.localScale;
        Vector3 targetSize = new Vector3(finalSize, finalSize, finalSize);

        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / duration);
            float currentSize = Mathf.Lerp(startSize.x, targetSize.x, t);
            item.transform.localScale = new Vector3(currentSize, currentSize, currentSize);

            yield return null;
        }

        item.transform.localScale = targetSize;
    }
    
    IEnumerator DestroyOldTiles()
    {
        // Tile logic is switched off and each tile is shown again before it falls.
        foreach (var old in floor.allTiles)
        {
            old.GetComponent<tileController>().enabled = false;
            old.SetActive(true);
            // Both operands are ints, so the delay is a whole number of seconds: 0, 1 or 2.
            StartCoroutine(DestroyObjectDelayed((UnityEngine.Random.Range(0, 25)/10), old));
        }
        yield return null;
    }

    /// <summary>
    /// Shrinks items 2% per frame and removes each once its x scale is below 0.05; a scale of 1
    /// takes 149 frames. Decorations are handled only after every item is gone, shrinking 3% per
    /// frame until below 1, so a size 50 cube takes 129 frames.
    /// </summary>
    IEnumerator DestroyObjects()
    {
        while (GameObject.FindGameObjectsWithTag("itemsForPlayer").Length != 0)
        {
            foreach (var old in GameObject.FindGameObjectsWithTag("itemsForPlayer"))
            {
                old.transform.localScale = old.transform.localScale * 0.98f;
                if (old.transform.localScale.x < 0.05f)
                {
                    Destroy(old);
                }
            }
            yield return null;
        }
        while (GameObject.FindGameObjectsWithTag("decoration").Length != 0)
        {
            foreach (var old in GameObject.FindGameObjectsWithTag("decoration"))
            {
                old.transform.localScale = old.transform.localScale * 0.97f;
                if (old.transform.localScale.x < 1f)
                {
                    Destroy(old);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Frees the tile's rigidbody so it falls under gravity, shrinks it in parallel and destroys it
    /// 3 seconds later.
    /// </summary>
    IEnumerator DestroyObjectDelayed(float delay, GameObject obj)
    {
        yield return new WaitForSeconds(delay);
        obj.GetComponent<Rigidbody>().useGravity = true;
        obj.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        StartCoroutine(ReduceSize(obj));
        yield return new WaitForSeconds(3);
        Destroy(obj);
    }

    IEnumerator ReduceSize(GameObject obj)
    {
        // Checks for null because the object may be destroyed by DestroyObjectDelayed while this
        // loop is still running.
        while (obj != null && obj.transform.localScale.x > 0.05f) {
            obj.transform.localScale = obj.transform.localScale * 0.98f;
           yield return null;
        }
    }

    
    /// <summary>
    /// Disables movement and colliders while the player slides home, then restores movement, the
    /// sphere collider and rotation.
    /// </summary>
    IEnumerator ReturnPlayerToZero()
    {
        player.GetComponent<MeshRenderer>().enabled = true;
        player.GetComponent<playerController>().playerCanMove = false;
        player.GetComponent<playerController>().LoadSkinAttributes(false);
        player.GetComponent<playerController>().EnableDisableColliders(false);
        // Only positive x or z keep the loop going; Lerp alone never reaches zero, so the snap
        // below ends the loop once both axes are within 0.02.
        while (player.transform.position.x>0 || player.transform.position.z>0)
        {
            player.transform.position = Vector3.Lerp(player.transform.position, new Vector3(0, 0, 0), returnPlayerSpeed * Time.deltaTime);
            if (Mathf.Abs(player.transform.position.x) < 0.02f && Mathf.Abs(player.transform.position.z) < 0.02f)
            {
                player.transform.position = new Vector3(0, player.transform.position.y, 0);
            }
            yield return null;
        }
        // Resets the player's move target so it does not head back to its old position.
        player.GetComponent<playerController>().targetPos = player.transform.position;
        player.GetComponent<playerController>().isDead = false;
        player.GetComponent<playerController>().playerCanMove = true;
        player.GetComponent<SphereCollider>().enabled = true;
        player.transform.rotation = new Quaternion();
        PlayerPrefs.SetInt("RETRYDONE", 0);
        GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().CheckIfShowInitTutorials();
    }

    /// <summary>
    /// Spawns at most a few enemies from level 3 upward and smashers from level 2 upward, using
    /// tile positions the floor engine filled during GenerateProceduralMap.
    /// </summary>
    IEnumerator GenerateEnemies()
    {
        // Nothing is spawned at all, smashers included, when the enemy list is empty.
        if (enemies.Count <= 0)
        {
            yield break;
        }
        List<Vector3> positions = new List<Vector3>();
        List<TilePos> allTiles = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions;
        int pos = 0;
        float max_x = allTiles.Max(t => t.x);
        float max_z = allTiles.Max(t => t.z);

        if (PlayerPrefs.GetInt("LVL") > 2)
        {
            foreach (TilePos tile in allTiles)
            {
                // Keeps enemies enemiesDistance / 2 tiles (5 with the default 10, by integer
                // division) inside every edge and at least enemiesDistance past the last placed
                // enemy on x or z.
                if (tile.x > enemiesDistance / 2 &&

                    tile.z > enemiesDistance / 2 &&
                    tile.x < max_x - enemiesDistance / 2 &&
                    tile.z < max_z - enemiesDistance / 2 &&
                    (positions.Count == 0 || (positions[positions.Count - 1].x < tile.x - enemiesDistance || positions[positions.Count - 1].z < tile.z - enemiesDistance)))
                {
                    int rnd = UnityEngine.Random.Range(0, enemies.Count);
                    // Levels 3 to 7 use fixed prefab indices 1, 4, 3, 2 and 0, so the list needs
                    // at least five entries; other levels keep the random pick.
                    rnd = PlayerPrefs.GetInt("LVL") == 3 ? 1 : 
                        PlayerPrefs.GetInt("LVL") == 4 ? 4 : 
                        PlayerPrefs.GetInt("LVL") == 5 ? 3 :
                        PlayerPrefs.GetInt("LVL") == 6 ? 2 :
                        PlayerPrefs.GetInt("LVL") == 7 ? 0 :
                        rnd;
                    Vector3 newPos = new Vector3(tile.x, enemies[rnd].transform.position.y, tile.z);
                    positions.Add(newPos);
                    Instantiate(enemies[rnd], newPos, enemies[rnd].transform.rotation);
                    GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().CheckShowBossTutorial(rnd);

                }
                pos++;
                // pos is 1 after the first tile, so for levels up to 15 only the first tile in the
                // list is checked.
                if (pos >= 1 && PlayerPrefs.GetInt("LVL") <= 15)
                {
                    break;
                }
            }

            // If the checked tiles gave no spot, one enemy is placed at the middle of the board
            // instead.
            if (positions.Count == 0)
            {

                int rnd = UnityEngine.Random.Range(0, enemies.Count);
                rnd = PlayerPrefs.GetInt("LVL") == 3 ? 1 :
                    PlayerPrefs.GetInt("LVL") == 4 ? 4 :
                    PlayerPrefs.GetInt("LVL") == 5 ? 3 :
                    PlayerPrefs.GetInt("LVL") == 6 ? 2 :
                    PlayerPrefs.GetInt("LVL") == 7 ? 0 :
                    rnd;
                Vector3 newPos = new Vector3(allTiles.Max(t => t.x) / 2, enemies[rnd].transform.position.y, allTiles.Max(t => t.z) / 2);
                positions.Add(newPos);
                Instantiate(enemies[rnd], newPos, enemies[rnd].transform.rotation);
                GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().CheckShowBossTutorial(rnd);
            }

        }

        // Level 2 always gets one smasher, placed two tiles in from the far corner.
        forceSmasher = PlayerPrefs.GetInt("LVL") == 2;

        if (forceSmasher)
        {
            TilePos tile = allTiles.Where(t => t.x == allTiles.Max(t2 => t2.x) - 2 && t.z == allTiles.Max(t2 => t2.z) - 2).FirstOrDefault();

            Instantiate(this.smasher, new Vector3(tile.x, this.smasher.GetComponent<smasherController>().maxHeight, tile.z), this.smasher.transform.rotation);
        }
        else if (PlayerPrefs.GetInt("LVL") != 1)
        {
            // One attempt per full block of tiles: 120 tiles with smasherTiles 50 gives attempts
            // at 50 and 100.
            for (int a = smasherTiles; a <= allTiles.Count; a += this.smasherTiles)
            {
                if (this.smasherChance < UnityEngine.Random.Range(0, 100))
                {
                    continue;
                }

                bool finded = false;
                int looking = 0;
                Vector3 pos2 = new Vector3();
                // Tries up to 500 random tiles for one whose right, forward and diagonal
                // neighbours all exist and that lies at least 4 tiles in on both axes; if none is
                // found the attempt is dropped.
                while (!finded && looking < 500)
                {
                    TilePos tile = allTiles[UnityEngine.Random.Range(0, allTiles.Count)];
                    finded = allTiles.Exists(t => t.x == (tile.x + 1) && t.z == tile.z) && allTiles.Exists(t => t.x == tile.x && t.z == tile.z + 1) && allTiles.Exists(t => t.x == tile.x + 1 && t.z == tile.z + 1) && tile.x >= 4 && tile.z >= 4;
                    pos2 = new Vector3(tile.x, this.smasher.GetComponent<smasherController>().maxHeight, tile.z);
                    looking++;
                }

                if (finded)
                {
                    Instantiate(this.smasher, pos2, this.smasher.transform.rotation);
                }
            }
        }

        yield return null;
    }

    #region Sky
    /// <summary>
    /// Picks a random sky pair not listed as incompatible with the chosen tile colour and moves
    /// each channel of both gradient colours toward it by skyStep per frame.
    /// </summary>
    IEnumerator SkyTransition(int tileColor)
    {
        string[] invalidBackgrounds = backgroundCompatibility[tileColor].Split(',');
        List<Color> newTop = new List<Color>();
        List<Color> newBot = new List<Color>();
        for (int a = 0; a < colorsBottom.Count; a++)
        {
            // Indices are compared as strings, so entries must be plain numbers with no spaces.
            if (!invalidBackgrounds.ToList().Exists(y => y == a.ToString()))
            {
                newTop.Add(colorsTop[a]);
                newBot.Add(colorsBottom[a]);
            }
        }
        int pos = UnityEngine.Random.Range(0, newTop.Count);
        Color newUp = newTop[pos];
        Color newDw = newBot[pos];

        int iterations = 0;
        while (backController.colorUp != newUp || backController.colorDown != newDw)
        {
            backController.colorUp.r += newUp.r > backController.colorUp.r ? skyStep : newUp.r < backController.colorUp.r ? -skyStep : 0;
            backController.colorUp.g += newUp.g > backController.colorUp.g ? skyStep : newUp.g < backController.colorUp.g ? -skyStep : 0;
            backController.colorUp.b += newUp.b > backController.colorUp.b ? skyStep : newUp.b < backController.colorUp.b ? -skyStep : 0;
            backController.colorUp.a += newUp.a > backController.colorUp.a ? skyStep : newUp.a < backController.colorUp.a ? -skyStep : 0;
            backController.colorDown.r += newDw.r > backController.colorDown.r ? skyStep : newDw.r < backController.colorDown.r ? -skyStep : 0;
            backController.colorDown.g += newDw.g > backController.colorDown.g ? skyStep : newDw.g < backController.colorDown.g ? -skyStep : 0;
            backController.colorDown.b += newDw.b > backController.colorDown.b ? skyStep : newDw.b < backController.colorDown.b ? -skyStep : 0;
            backController.colorDown.a += newDw.a > backController.colorDown.a ? skyStep : newDw.a < backController.colorDown.a ? -skyStep : 0;


            // Snapping when within one step stops the value from overshooting and bouncing; going
            // from 0.2 to 0.9 with 0.05 takes 14 steps.
            if (Mathf.Abs(backController.colorUp.r - newUp.r) < skyStep)
            {
                backController.colorUp.r = newUp.r;
            }
            if (Mathf.Abs(backController.colorUp.g - newUp.g) < skyStep)
            {
                backController.colorUp.g = newUp.g;
            }
            if (Mathf.Abs(backController.colorUp.b - newUp.b) < skyStep)
            {
                backController.colorUp.b = newUp.b;
            }
            if (Mathf.Abs(backController.colorUp.a - newUp.a) < skyStep)
            {
                backController.colorUp.a = newUp.a;
            }

            if (Mathf.Abs(backController.colorDown.r - newDw.r) < skyStep)
            {
                backController.colorDown.r = newDw.r;
            }
            if (Mathf.Abs(backController.colorDown.g - newDw.g) < skyStep)
            {
                backController.colorDown.g = newDw.g;
            }
            if (Mathf.Abs(backController.colorDown.b - newDw.b) < skyStep)
            {
                backController.colorDown.b = newDw.b;
            }
            if (Mathf.Abs(backController.colorDown.a - newDw.a) < skyStep)
            {
                backController.colorDown.a = newDw.a;
            }

            iterations++;
            // Caps the fade at 1500 frames so the loop cannot run forever.
            if (iterations > 1500)
            {
                break;
            }
            yield return null;
        }
    }
    #endregion

    private int skyColorTemp;
    /// <summary>
    /// Cycles to the next sky pair and applies it at once with no fade; the first call shows index
    /// 1, and after the last index it wraps to 0.
    /// </summary>
    public void ChangeColorSky()
    {
        skyColorTemp++;
        if (skyColorTemp >= colorsTop.Count)
        {
            skyColorTemp = 0;
        }
        backController.colorUp = colorsTop[skyColorTemp];
        backController.colorDown = colorsBottom[skyColorTemp];
    }
}
