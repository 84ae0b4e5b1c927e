// Stand-in for a bomb mix of the match-three kit (an IChipMix): two bombs swapped together blast a wide square.
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>A bomb mix: both bombs merge into one blast that hits every slot within range of the second one once.</summary>
public class SquareBlastMix : MonoBehaviour, IChipMix {
    public int range = 2;

    public void Mix(IChip first, IChip second) {
        int2 center = second.slot.position;
        first.Hide();
        second.Hide();
        HitContext hit = new HitContext(Slot.allActive.Values.Where(s => Mathf.Abs(s.position.x - center.x) <= range
            && Mathf.Abs(s.position.y - center.y) <= range).ToList(), HitReason.BombExplosion);
        foreach (Slot s in hit.group) s.HitAndScore(hit);
    }
}
