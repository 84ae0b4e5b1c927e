/*
 * Pearl whose glow sprite pulses in a loop. Each setup path starts the timer at a random phase so
 * pearls do not pulse together; once destruction starts the timer is set negative and the glow
 * fades out.
 */
using System;
using UnityEngine;
using Union.Common;
using Union.Visuals;
using Yurowm.GameCore;

public class FlashingPearl : Pearl, INeedToBeSetup
{
	public AnySprite GlowingSprite;
	float glowingTimer;
	public float GlowingTime = 1f;
	[MinMaxRange(0, 1)] public MinMaxRange GlowingT = new MinMaxRange(0, 1);

	public override void OnStartDestroying()
	{
		glowingTimer = -1;
	}

	public void OnSetupByContentInfo(Slot slot, SlotContent info)
	{
		glowingTimer = URandom.main.Range(0f, GlowingTime);
	}

	public void OnSetup(Slot slot)
	{
		glowingTimer = URandom.main.Range(0f, GlowingTime);
	}
	
	public void Update()
	{
		if (!GlowingSprite) return;

		// Fading multiplies transparency by 0.9 each frame, which also happens when GlowingTime is
		// zero or below.
		if (glowingTimer < 0 || GlowingTime <= 0) GlowingSprite.LocalTransparency *= 0.9f;
		else {
			// The timer wraps modulo GlowingTime and its loop ratio is mapped into the GlowingT
			// range.
			glowingTimer = (glowingTimer + Time.deltaTime) % GlowingTime;
			GlowingSprite.LocalTransparency = GlowingT.GetValue(Toolkit.GetLoopRatio(glowingTimer, GlowingTime));
		}
	}
}
