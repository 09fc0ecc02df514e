using UnityEngine;

/// <summary>
/// A gift on the floor: collecting it grants two random skills, which may be the same one.
/// </summary>
public class randomizeGift : MonoBehaviour
{
    public void AddRandomSkill()
    {
        // Collected once: the gift is hidden while playerController lets it linger.
        GetComponent<Collider>().enabled = false;
        GetComponent<Renderer>().enabled = false;

        int first = Random.Range(1, 5);
        int second = Random.Range(1, 5);
        PlayerPrefs.SetInt("SKILL" + first, PlayerPrefs.GetInt("SKILL" + first) + 1);
        PlayerPrefs.SetInt("SKILL" + second, PlayerPrefs.GetInt("SKILL" + second) + 1);

        GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().RefreshSkills(first, second);
    }
}
