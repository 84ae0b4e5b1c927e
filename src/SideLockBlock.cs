/*
 * Block that holds a counter shown as its layer and is hit whenever a chip next to it is destroyed
 * by matching. The block subscribes to the project's content-destroy event in Initialize and
 * unsubscribes in OnKill. Each qualifying destruction calls HitAndScore on the block's slot.
 * Destroying hides the counters, frees the slot and restores gravity. The layer value is saved to
 * and read from a "layer" XML attribute through the slot content info.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;
using Union.Common;
using Union.Visuals;
using UnityEngine.UI;
using Yurowm.GameCore;

public class SideLockBlock : IBlock, ILayered, ISounded, IDestroyable, INeedToBeSetup
{
	public Text counter;
	public TMPro.TextMeshPro counterTMP;

	int counterValue;
	/// <summary>
	/// Negative values are clamped to 0, and an unchanged value skips the text update.
	/// </summary>
	public int layer {
		get { return counterValue; }
		set {
			if (value < 0) value = 0;
			if (counterValue == value) return;
			
			counterValue = value;

			if (counter != null)
				counter.text = counterValue.ToString();
			if (counterTMP != null)
				counterTMP.text = counterValue.ToString();
		}
	}

	public override void Initialize()
	{
		base.Initialize();
		// Pairs with the removal in OnKill; without it a killed block would keep reacting to
		// destructions.
		Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
	}
	
	public override void OnKill()
	{
		Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
	}
	
	private void OnContentDestroyed(ISlotContent content)
	{
		// Only hits caused by matching count; content destroyed with no context or for any other
		// reason is ignored.
		if (
			content.context == null
			|| content.context.reason != HitReason.Matching
		) return;

		// Only chips count; a four-side distance of at most 1 also includes the block's own slot.
		if (content is IChip && slot.position.FourSideDistanceTo(content.slot.position) <= 1)
			slot.HitAndScore();
	}

	public int destroyReward => 1;
	public int destroyLayerReward => 1;

	public IEnumerator Destroying()
	{
		// Goes through OnChangeLayer, so the layer-change sound and LayerDown animation play
		// before the destroy sequence.
		OnChangeLayer(0);

		if (counter != null)
			counter.gameObject.SetActive(false);
		if (counterTMP != null)
			counterTMP.gameObject.SetActive(false);

		// Clearing the block and turning gravity on lets the slot behave as an empty slot again
		// before the animation finishes.
		slot.block = null;
		slot.gravity = true;
		sound.Play("Destroying");
		yield return animator.PlayAndWait("Destroying");
	}

	public override bool CanItContainChip()
	{
		return true;
	}

	public int GetLayerCount()
	{
		// Fixed layer count, independent of the actual counter value.
		return 99;
	}

	public void OnChangeLayer(int layer)
	{
		sound.Play("StackChanged");
		animator.Play("LayerDown");
		this.layer = layer;
	}

	public override IEnumerator GetSoundNames()
	{
		yield return base.GetSoundNames();
		yield return "StackChanged";
		yield return "Destroying";
	}

	public void OnSetupByContentInfo(Slot slot, SlotContent info)
	{
		layer = info["layer"].Int;
	}

	public override void Serialize(XElement xContent)
	{
		xContent.Add(new XAttribute("layer", layer));
	}

	public override void Deserialize(XElement xContent, SlotContent slotContent)
	{
		// A missing or non-numeric "layer" attribute makes this throw.
		slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
	}

	public void OnSetup(Slot slot)
	{}
}
