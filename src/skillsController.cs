using UnityEngine;

/// <summary>
/// The four skills: 1 shield, 2 turbo, 3 clears the enemies, 4 a blast that kills repair bots in
/// reach.
/// </summary>
public class skillsController : MonoBehaviour
{
    public float turboDuration = 6f;
    // Multiplies the roll duration, so a value below 1 rolls faster.
    public float turboIncrement = 0.5f;
    // Instantiated around the player on layer 11.
    public GameObject blast;

    public void UseSkill(int skill)
    {
        if (skill == 1)
        {
            GameObject.FindGameObjectWithTag("gameController").GetComponent<giftShieldController>().DoProtection(false);
        }
        if (skill == 2)
        {
            GetComponent<playerController>().ApplyTurbo(turboDuration, turboIncrement);
        }
        if (skill == 3)
        {
            foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("enemy"))
            {
                Destroy(enemy);
            }
        }
        if (skill == 4)
        {
            GameObject blastObject = Instantiate(blast, transform.position, blast.transform.rotation);
            blastObject.layer = 11;
        }
    }
}
