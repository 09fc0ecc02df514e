using UnityEngine;
using System.Collections;

/// <summary>
/// The shield: the player is immune for the shield skill's time, 6 s, or 12 s with the Shield skin.
/// </summary>
public class giftShieldController : MonoBehaviour
{
    Coroutine protection;

    /// <summary>
    /// showTimer also runs skill 1's timer on its button, for a shield the skill button did not
    /// start itself: true for the Super skin's spare life, false after a resurrection.
    /// </summary>
    public void DoProtection(bool showTimer)
    {
        if (showTimer)
            GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().InitSkillTimer(1);

        if (protection != null)
            StopCoroutine(protection);
        protection = StartCoroutine(Protect());
    }

    IEnumerator Protect()
    {
        playerController player = GameObject.FindGameObjectWithTag("Player").GetComponent<playerController>();
        player.isImmune = true;
        yield return new WaitForSeconds(Core.MySkin() == SkinsNames.Shield ? 12 : 6);
        player.isImmune = false;
        protection = null;
    }
}
