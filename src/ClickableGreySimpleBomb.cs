/*
 * Grey bomb chip that hits a square of slots around itself. Destroying applies a physical
 * explosion, plays sound and animation, hits its own slot plus every active slot within HitRange
 * in both axes under one shared context, then waits for the animation to end. GetExplodingSlots
 * returns the same positions without hitting them, while Explode hits only the bomb's own slot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Union.Common;
using Union.Visuals;
using Yurowm.GameCore;

public class ClickableGreySimpleBomb : IChip, IBomb, IClickableChip, IDestroyable
{
	public int Score = 3;
	public float Radius = 3;
	public int HitRange = 1;
	public float Force = 100;
	public int destroyReward => Score;

	public IEnumerator Destroying()
	{
		IChip.Explode(this.transform.position, Radius, Force);

		int2 position = slot.position;

		sound.Play("Destroying");
		animator.Play("Destroying");

		List<Slot> hitGroup = new List<Slot>() {slot};
		// The centre is added before the loop and skipped inside it, so it appears once; positions
		// with no active slot are left out, e.g. HitRange 1 gives at most 9 slots.
		for (int y = -HitRange; y <= HitRange; y++) {
			for (int x = -HitRange; x <= HitRange; x++) {
				int2 check = position + new int2(x, y);
				if ((x != 0 || y != 0) && Slot.allActive.ContainsKey(check)) hitGroup.Add(Slot.allActive[check]);
			}
		}

		// A single context is shared so every hit sees the same group and the BombExplosion
		// reason.
		HitContext context = new HitContext(hitGroup, HitReason.BombExplosion);
		hitGroup.ForEach(delegate (Slot s) { s.HitAndScore(context); });

		while (animator.IsPlaying("Destroying")) yield return 0;
	}

	public void Explode()
	{
		slot.HitAndScore();
	}

	public List<int2> GetExplodingSlots()
	{
		int2 position = slot.position;

		List<int2> hitGroup = new List<int2>() {position};
		for (int y = -HitRange; y <= HitRange; y++) {
			for (int x = -HitRange; x <= HitRange; x++) {
				int2 check = position + new int2(x, y);
				if ((x != 0 || y != 0) && Slot.allActive.ContainsKey(check)) hitGroup.Add(check);
			}
		}
		
		return hitGroup;
	}

	public override void Serialize(XElement xContent)
	{}

	public override void Deserialize(XElement xContent, SlotContent slotContent)
	{}
    public bool IsClickable()
    {
        return true;
    }

    public int GetPotential()
    {
        // Counts the full square even at board edges: HitRange 1 gives 3 × 3 = 9, HitRange 2 gives
        // 25.
        return (HitRange * 2 + 1) * (HitRange * 2 + 1);
    }
}
