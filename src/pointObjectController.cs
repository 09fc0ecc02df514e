/*
 * Animates a collectible point cube: on spawn it is thrown upward with a random spin and collider
 * off, then after 0.5 s it enables its collider, drops gravity and drifts toward the player every
 * frame. When collected, sumPoints hides it and adds 1 point, or 2 with the Points skin.
 */
using UnityEngine;
using System.Collections;

public class pointObjectController : MonoBehaviour
{
    GameObject player;
    public float smoothSpeed = 2.5f;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");

        // The collider stays off during the launch so the cube cannot be collected in its first
        // half second.
        gameObject.GetComponent<BoxCollider>().enabled = false;
        Rigidbody cubeRigidbody = gameObject.GetComponent<Rigidbody>();
        cubeRigidbody.useGravity = true;
        cubeRigidbody.AddForce(Random.Range(-1, 1), Random.Range(5, 7), Random.Range(-1, 1), ForceMode.Impulse);

        int torque = 200;
        Vector3 vec = new Vector3();
        vec.x = Random.Range(-torque, torque);
        vec.y = Random.Range(-torque, torque);
        vec.z = Random.Range(-torque, torque);
        GetComponent<ConstantForce>().torque = vec;

        StartCoroutine(StopFallAndFollowPlayer());
    }

    IEnumerator StopFallAndFollowPlayer()
    {
        yield return new WaitForSeconds(0.5f);
        GetComponent<BoxCollider>().enabled = true;
        GetComponent<Rigidbody>().useGravity = false;

        while (true)
        {
            // Moves a fixed fraction of the remaining distance each frame: at 60 fps about 2.5/60,
            // or 4%, so it slows as it nears the player. The loop ends only when the object is
            // destroyed.
            transform.position = Vector3.Lerp(transform.position, player.transform.position, smoothSpeed * Time.deltaTime);
            yield return null;
        }
    }

    public void sumPoints()
    {
        // Hidden and uncollidable rather than destroyed, so its sound can still play.
        gameObject.GetComponent<Renderer>().enabled = false;
        gameObject.GetComponent<BoxCollider>().enabled = false;

        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
        {
            GetComponent<AudioSource>().Play();
        }

        int pointsToGain = (Core.MySkin() == SkinsNames.Points) ? 2 : 1;
        PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") + pointsToGain);
    }
}
