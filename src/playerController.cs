/*
 * Rolls the player cube one tile per step across a grid of floor tiles in response to joystick
 * input, and reacts to what it touches. FixedUpdate turns the joystick into a target cell, checks
 * it against the floor engine's tile list, and starts the move coroutine, which tweens position
 * and a 90-degree rotation. The shared playerCanMove flag gates input while a roll or teleport is
 * running. Collisions tell tiles they were touched and collect pickups on layer 9, and a hit on
 * layer 13 kills the cube unless it is immune or the Super skin still has its spare life. Turbo,
 * teleport tiles and resurrection adjust speed, position and visibility through coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class playerController : MonoBehaviour
{
    public Joystick joystick;
    /// <summary>
    /// Used as the duration of one roll in seconds, so smaller values roll faster.
    /// </summary>
    public float moveSpeed = 0.5f;
    public bool playerCanMove = true;
    public List<Material> allCubesMat = new List<Material>();
    public bool isImmune;
    public bool isDead;
    public GameObject playerTrail;
    public GameObject playerDie;
    public AudioClip soundResurrect;
    public AudioClip soundShield;
    public AudioClip soundTeleport;
    public Vector3 targetPos;
    float originalSpeed;
    /// <summary>
    /// Roll direction code: 1 is +x, 2 is -x, 3 is -z, 4 is +z.
    /// </summary>
    int direction = -1;
    /// <summary>
    /// Name of the last tile reported as touched, so touching the same tile again does not trigger
    /// it twice.
    /// </summary>
    string lastTileName = "";
    int lives; // used only main skin - super cube - 2 lives.

    void Start()
    {
        LoadSkinAttributes(true);
        targetPos = transform.position;
        // Captured after LoadSkinAttributes, so the Flash skin's reduced duration becomes the
        // baseline that turbo scales and restores.
        originalSpeed = moveSpeed;
        isDead = false;
    }

    public void LoadSkinAttributes(bool firstLoad = true)
    {
        GetComponent<Renderer>().material = allCubesMat[PlayerPrefs.GetInt("PLAYER_SKIN")];

        if (Core.MySkin() == SkinsNames.Super)
        {
            // Reset to one spare life on every call for the Super skin; other skins keep 0 and die
            // on the first hit.
            lives = 1;
        }

        // The firstLoad guard keeps repeated calls from compounding the reduction: 0.5 becomes
        // 0.375 once only.
        if (Core.MySkin() == SkinsNames.Flash && firstLoad)
        {
            moveSpeed = moveSpeed * 0.75f;
        }
    }

    void FixedUpdate()
    {
        if (!playerCanMove || isDead)
            return;

        Vector3 dir = Vector3.right * joystick.Horizontal + Vector3.forward * joystick.Vertical;
        // Dead zone: input is ignored when both axes are under 0.2.
        if (Mathf.Abs(dir.x) < 0.2f && Mathf.Abs(dir.z) < 0.2f)
            return;

        // Horizontal / V
        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
        {
            if (dir.x < 0)
            {
                targetPos = new Vector3(targetPos.x, targetPos.y, targetPos.z - transform.localScale.z);
                direction = 3;
            }
            else
            {
                targetPos = new Vector3(targetPos.x, targetPos.y, targetPos.z + transform.localScale.z);
                direction = 4;
            }
        }
        else
        {
            if (dir.z < 0) // down
            {
                targetPos = new Vector3(targetPos.x + transform.localScale.x, targetPos.y, targetPos.z);
                direction = 1;
            }
            else
            {
                targetPos = new Vector3(targetPos.x - transform.localScale.x, targetPos.y, targetPos.z);
                direction = 2;
            }
        }

        // A target with negative x or z or without a tile is rejected, and targetPos snaps back so
        // the next input starts from the current cell.
        if (targetPos.x < 0 || targetPos.z < 0 || PositionWithoutTile(targetPos))
        {
            targetPos = transform.position;
            return;
        }

        StartCoroutine(move());
    }

    IEnumerator move()
    {
        // Blocks FixedUpdate from starting another roll until this one finishes.
        playerCanMove = false;
        Vector3 startPosistion = transform.position;
        Vector3 targetPosition = targetPos;
        Vector3 axis = (direction == 1) ? new Vector3(0, 0, -90) : ((direction == 2) ? new Vector3(0, 0, 90) : ((direction == 3) ? new Vector3(-90, 0, 0) : new Vector3(90, 0, 0)));
        Quaternion RotationStart = transform.rotation;
        // The target rotation is a quarter turn about the roll axis on top of the current
        // rotation, so the cube's orientation accumulates across rolls.
        Quaternion RotationTarget = Quaternion.AngleAxis(90.0f, axis) * RotationStart;

        float t = 0f;
        while (t < moveSpeed)
        {
            t += Time.deltaTime;
            // Clamp01 keeps the final frame from overshooting when deltaTime pushes t past
            // moveSpeed.
            float normalizedValue = Mathf.Clamp01(t / moveSpeed);
            float v = (direction == 1 || direction == 2) ? Mathf.Lerp(startPosistion.x, targetPosition.x, normalizedValue) : Mathf.Lerp(startPosistion.z, targetPosition.z, normalizedValue);
            transform.position = (direction == 1 || direction == 2) ? new Vector3(v, transform.position.y, transform.position.z) : new Vector3(transform.position.x, transform.position.y, v);
            transform.rotation = Quaternion.Slerp(RotationStart, RotationTarget, normalizedValue);

            yield return null;
        }

        // Snaps to exact values so interpolation error does not build up over many rolls.
        transform.rotation = RotationTarget;
        transform.position = targetPos;
        playerCanMove = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "tile" && lastTileName != collision.gameObject.name)
        {
            lastTileName = collision.gameObject.name;
            collision.gameObject.GetComponent<tileController>().TileTouched();
        }

        if (collision.gameObject.layer == 9)
        {
            if (collision.gameObject.GetComponent<randomizeGift>())
            {
                collision.gameObject.GetComponent<randomizeGift>().AddRandomSkill();
                // The 2 s delay leaves time for the pickup's own effects, since sumPoints only
                // hides the point cube.
                Destroy(collision.gameObject, 2);
            }
            else if (collision.gameObject.GetComponent<pointObjectController>())
            {
                collision.gameObject.GetComponent<pointObjectController>().sumPoints();
                Destroy(collision.gameObject, 2);
            }
            else
            {
                Destroy(collision.gameObject);
            }
        }

        if (collision.gameObject.layer == 13 && !isImmune)
        {
            // Super Skin has 2 lives, must deal with it.
            if (lives == 1)
            {
                lives--;
                GameObject.FindGameObjectWithTag("gameController").GetComponent<giftShieldController>().DoProtection(true);
                if (PlayerPrefs.GetInt("Sound_SFX") == 1)
                {
                    GetComponent<AudioSource>().PlayOneShot(soundShield);
                }
                return;
            }

            if (PlayerPrefs.GetInt("Sound_SFX") == 1)
            {
                GetComponent<AudioSource>().Play();
            }

            isDead = true;
            // Death hides and disables the cube instead of destroying it, so Resurrect can bring
            // it back.
            GetComponent<MeshRenderer>().enabled = false;
            GetComponent<SphereCollider>().enabled = false;

            GameObject[] allpoints = GameObject.FindGameObjectsWithTag("PointsCube");
            foreach (GameObject point in allpoints)
            {
                Destroy(point);
            }

            GameObject popup = Instantiate(playerDie, new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z), playerDie.transform.rotation);
            // The explosion copy and each of its children take the cube's current material, so the
            // debris matches the skin.
            popup.GetComponent<Renderer>().material = GetComponent<Renderer>().material;
            for (int i = 0; i < popup.transform.childCount; i++)
            {
                popup.transform.GetChild(i).GetComponent<Renderer>().material = GetComponent<Renderer>().material;
            }

            popup.GetComponent<explosionRepulsion>().DoExplosion();
            StartCoroutine(DestroyObjectDelayed(4f, popup));

            Invoke("ShowDeadMenu", 2.5f);
        }
    }

    void ShowDeadMenu()
    {
        // Skipped if the cube was made visible again, e.g. resurrected, within the 2.5 s delay.
        if (!GetComponent<MeshRenderer>().enabled)
        {
            GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().PlayerDead();
        }
    }

    public void EnableDisableColliders(bool enabled)
    {
        foreach (SphereCollider c in GetComponents<SphereCollider>())
        {
            c.enabled = enabled;
        }
    }

    public void ApplyTurbo(float duration, float increment)
    {
        // Scales the captured baseline, not the current value, so an increment below 1 shortens
        // each roll; 0.5 with 0.5 gives 0.25 s rolls.
        moveSpeed = originalSpeed * increment;

        StartCoroutine(RecoverOriginalSpeed(duration));
    }

    IEnumerator RecoverOriginalSpeed(float delayDuration)
    {
        // The trail follows the player for the turbo's duration, then its particles are stopped
        // and it is destroyed 1.5 s later so they can fade.
        GameObject trail = Instantiate(playerTrail, transform.position, playerTrail.transform.rotation);
        trail.GetComponent<followObject>().objectToFollow = transform;

        yield return new WaitForSeconds(delayDuration);
        moveSpeed = originalSpeed;

        trail.GetComponent<ParticleSystem>().Stop();
        StartCoroutine(DestroyObjectDelayed(1.5f, trail));
    }

    IEnumerator DestroyObjectDelayed(float delay, GameObject obj)
    {
        yield return new WaitForSeconds(delay);

        Destroy(obj);
    }


    #region extra-methods

    bool PositionWithoutTile(Vector3 evaluatePos)
    {
        List<TilePos> allTiles = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>().tilesPositions;
        // Matching uses exact float equality, so tile coordinates must line up exactly with the
        // positions reached by whole scale steps.
        bool hasTile = allTiles.Exists(t => t.x == evaluatePos.x && t.z == evaluatePos.z);

        // If has portal tile, teleport!
        if (allTiles.Exists(t => t.x == evaluatePos.x && t.z == evaluatePos.z && t.teleportTile))
        {
            // The teleport runs alongside the roll onto the portal and lasts as long as it.
            StartCoroutine(Teleport(moveSpeed, allTiles));
        }

        if (!hasTile)
            return true;

        return false;
    }

    IEnumerator Teleport(float duration, List<TilePos> allTiles)
    {
        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(soundTeleport);
        }

        // Shrink Cube
        playerCanMove = false;
        // Over the given duration the cube shrinks to 0.1 and sinks half its size plus 0.2 below
        // its start height; a cube of scale 1 at y 0.5 ends at y -0.2.
        float startSize = transform.localScale.x;
        float targetSize = 0.1f;
        float startPos = transform.position.y;
        float targetPosition = transform.position.y - (transform.localScale.x / 2) - 0.2f;
        float t = 0f;

        while (t < duration)
        {
            t += Time.deltaTime;
            float normalizedValue = Mathf.Clamp01(t / duration);
            float v = Mathf.Lerp(startSize, targetSize, normalizedValue);
            float p = Mathf.Lerp(startPos, targetPosition, normalizedValue);
            transform.localScale = new Vector3(v, v, v);
            transform.position = new Vector3(transform.position.x, p, transform.position.z);

            yield return null;
        }

        // Move to a far away position.
        List<TilePos> filteredList = allTiles.Where(at => Mathf.Abs(at.x - transform.position.x) > 10 || Mathf.Abs(at.z - transform.position.z) > 10).ToList();
        if (filteredList == null || filteredList.Count <= 0)
        {
            filteredList = allTiles;
        }

        TilePos targetTile = filteredList[Random.Range(0, filteredList.Count)];
        // Restores the original height and size at the chosen tile, and resyncs targetPos so the
        // next roll starts from there.
        transform.position = new Vector3(targetTile.x, startPos, targetTile.z);
        transform.localScale = new Vector3(startSize, startSize, startSize);
        targetPos = transform.position;
        playerCanMove = true;
    }

    public IEnumerator Resurrect()
    {
        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(soundResurrect);
        }

        GetComponent<SphereCollider>().enabled = true;
        GetComponent<MeshRenderer>().enabled = true;
        playerCanMove = true;
        isDead = false;

        // Calls the shield controller's DoProtection with false, as opposed to the true passed
        // when the spare life is spent.
        GameObject.FindGameObjectWithTag("gameController").GetComponent<giftShieldController>().DoProtection(false);

        yield return new WaitForSeconds(0.5f);
        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(soundShield);
        }
        yield return null;
    }

    #endregion
}
