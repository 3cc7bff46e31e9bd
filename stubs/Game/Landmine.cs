// Stand-in for the game's landmine: set off, it explodes after a moment, hurting players near it.
using System.Collections;
using UnityEngine;

public class Landmine : Unity.Netcode.NetworkBehaviour
{
    public bool hasExploded;
    public AudioSource mineAudio;

    public void SetOffMineAnimation()
    {
        hasExploded = true;
        StartCoroutine(Detonate());
    }

    private IEnumerator Detonate()
    {
        yield return new WaitForSeconds(0.5f);
        foreach (var player in StartOfRound.Instance.allPlayerScripts)
            if (Vector3.Distance(player.transform.position, transform.position) < 6f) player.DamagePlayer(100, true, true, CauseOfDeath.Blast);
    }

    public IEnumerator TriggerOtherMineDelayed(Landmine mine)
    {
        if (mine.hasExploded) yield break;
        mine.hasExploded = true;
        yield return new WaitForSeconds(0.2f);
        mine.SetOffMineAnimation();
    }
}
