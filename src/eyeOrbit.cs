/*
 * Turns this object toward the player each frame, then circles it around its parent's position
 * about the world Y axis. It moves at orbitSpeed times orbitSpeedMod degrees per second, 40 by
 * default.
 */
using UnityEngine;

public class eyeOrbit : MonoBehaviour
{
    public float orbitSpeed = 20f;
    public float orbitSpeedMod = 2f;

    private Transform parent;
    private GameObject player;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        parent = this.transform.parent;
    }

    void Update () {
        transform.LookAt(player.transform);
        transform.RotateAround (parent.position, new Vector3(0,1,0), orbitSpeed * Time.deltaTime * orbitSpeedMod); 
    }
}
