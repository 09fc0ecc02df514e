using UnityEngine;

/// <summary>
/// A floor tile. It appears after a random time between spawnTimeFrom and spawnTimeTo; each touch
/// lowers its quality one shade, and a touch at the lowest quality breaks it.
/// </summary>
public class tileController : MonoBehaviour
{
    public float spawnTimeFrom = 0.8f;
    public float spawnTimeTo = 2f;
    public GameObject tileTouchedEffect;
    public AudioClip soundTouch;
    public AudioClip soundBreak;
    public int pointsValue;
    public int myQuality;

    // Worn: one or more shades below full, the same rule the repair bot uses before it heals.
    public bool needHeal
    {
        get { return myQuality + 1 < pointsValue; }
    }

    // Hidden from the moment it is made, so neither the template floorEngine copies nor a new tile
    // can be touched before it appears.
    void Awake()
    {
        GetComponent<Renderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
    }

    void Start()
    {
        Invoke("Appear", Random.Range(spawnTimeFrom, spawnTimeTo));
    }

    void Appear()
    {
        GetComponent<Renderer>().enabled = true;
        GetComponent<Collider>().enabled = true;
    }

    public void AssignQuality(int q)
    {
        myQuality = q;
        GetComponent<Renderer>().material = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<tileQualities>().Qualities[q].material;
    }

    public void TileTouched()
    {
        if (myQuality > 0)
        {
            PlaySound(soundTouch);
            AssignQuality(myQuality - 1);
            return;
        }

        PlaySound(soundBreak);
        if (tileTouchedEffect != null)
            Instantiate(tileTouchedEffect, transform.position, tileTouchedEffect.transform.rotation);

        GameObject.FindGameObjectWithTag("gameController").GetComponent<gameController>().GeneratePoints(pointsValue, transform.position);

        // The broken tile leaves the floor: hidden, as DestroyOldTiles expects, and no longer a
        // position the cube can roll onto.
        floorEngine floor = GameObject.FindGameObjectWithTag("floorEngine").GetComponent<floorEngine>();
        floor.tilesPositions.RemoveAll(t => t.x == transform.position.x && t.z == transform.position.z);
        gameObject.SetActive(false);
        floor.tilesLeft = floor.tilesLeft - 1;
    }

    public void TileHealed()
    {
        AssignQuality(pointsValue - 1);
    }

    void PlaySound(AudioClip clip)
    {
        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
            GetComponent<AudioSource>().PlayOneShot(clip);
    }
}
