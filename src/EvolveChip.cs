/*
 * Drives one board chip through a per-frame state machine and draws it as a base sprite plus
 * shadow, cross-fading to a second cloned sprite pair whenever its step, sort order, half side or
 * layer changes. The setup calls pick a color and run LoadCommon, which resets state, builds the
 * cloned pair and hands the chip to the match-pair-evolve rule; the rule then calls OnPlaced and
 * OnUnplaced as the chip moves between places. Update feeds frame time into ProcessAction, whose
 * switch can chain several state changes within one frame until the state settles. The place
 * supplies position, rotation, sort order and step index, while the rule decides selection,
 * targets, scoring and playing mode. RefreshIcon writes the per-frame transforms, sort orders and
 * transparencies from the icon and next fields that the state machine fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Yurowm.GameCore;
using Union.Common;
using Union.Visuals;

using System.Xml.Linq;

using UnityEngine;

public class EvolveChip : IChip, IColored, IDestroyable, IDefaultSlotContent, INeedToBeSetup, IShuffled
{
	/// <summary>
	/// Parent of the base and shadow sprites; SetIconByPlace moves it under the current place's
	/// transform, and KillIcons moves it back under this chip.
	/// </summary>
	public AnySprite IconContainer = null;

	public AnySprite BaseSprite = null;
	public AnySprite ShadowSprite = null;

	/// <summary>
	/// One entry per item color; the Color property picks the entry whose Color equals _color.
	/// </summary>
	public EvolveChipColor[] Colors = new EvolveChipColor[0];
	public Vector2 IconOffset = new Vector2();
	public float IconScale = 1;

	public int BaseOrderOffset = 0;

	/// <summary>
	/// Multiplied per axis by the step's ShadowOffset, then added to the step's IconOffset, to
	/// place the shadow.
	/// </summary>
	public Vector2 ShadowOffset = Vector2.one;
	/// <summary>
	/// Added to the place's sort order, so with the default 0 for the base the shadow draws five
	/// orders below it.
	/// </summary>
	public int ShadowOrderOffset = -5;

	public float RotationRange = 1;
	
	/// <summary>
	/// Added to the sort order of both layers whenever a half sprite is shown.
	/// </summary>
	public int HalvesOffset = -6;
	public float HalvesRotationRange = 1;





	/// <summary>
	/// Seconds over which action and highlight transforms decay: each frame lerps by min(1,
	/// frameTime / CooldownTime). With 0.35 and a 0.035 s frame that is 10% of the remaining
	/// distance per frame.
	/// </summary>
	public float CooldownTime = 0.35f;

	/// <summary>
	/// Periods of the two selection wobble sines, drawn anew each time the chip enters Selected.
	/// </summary>
	[MinMaxRange(0.1f, 20)]
	public MinMaxRange SelectionLoopTimeRange = new MinMaxRange(1.5f, 2.5f);
	public Vector2 SelectionOffset = Vector2.zero;
	public float SelectionScaleRatio = 0.1f;



	/// <summary>
	/// CollectCoin does nothing unless this is set.
	/// </summary>
	public bool IsCoin = false;

	EvolveChipColor mColor = null;
	EvolveChipPlace mPlace = null;
	ItemColor _color;
	
	/// <summary>
	/// Cached after the first lookup and cleared by LoadIcon. If no entry matches _color, a random
	/// entry is taken and kept until the next LoadIcon.
	/// </summary>
	public EvolveChipColor Color
	{
		get
		{
			if(Colors.Length <= 0)
				return null;

			if (mColor == null)
			{
				foreach(EvolveChipColor c in Colors)
					if(_color == c.Color)
					{
						mColor = c;
						break;
					}
				if (mColor == null)
					mColor = Colors.GetRandom();
			}
			return mColor;
		}
	}

	/// <summary>
	/// With a place, its StepIndex indexes Color.Steps directly; without one, the first step is
	/// used.
	/// </summary>
	public EvolveChipStep Step
	{
		get
		{
			if (Color == null)
				return null;
			if (Color.Steps.Length <= 0)
				return null;
			if (Place == null)
				return Color.Steps[0];
			return Color.Steps[Place.StepIndex];
		}
	}

	PolygonCollider2D mCollider = null;
	Rect mBounds = new Rect();
	
	public PolygonCollider2D Collider
	{
		get { return mCollider; }
	}

	/// <summary>
	/// Texture-rect pixels divided by 100, then scaled by the chip's and the step's IconScale. For
	/// example, a 200x100 rect with scales 1 and 0.5 gives (1, 0.5); with no step the size is 0.01
	/// square.
	/// </summary>
	public Vector2 Size
	{
		get
		{
			if (Step == null)
				return Vector2.one / 100f;
			return (Step.BaseSprite.textureRect.size / 100f) * IconScale * Step.IconScale;
		}
	}
	
	/// <summary>
	/// Copied from the place's IsStepTarget on each placement.
	/// </summary>
	public bool IsTarget { get; set; }

	/// <summary>
	/// 0 shows the whole sprite; 1 picks the first half sprites and any other positive value the
	/// second. Evolving resets it to 0.
	/// </summary>
	public int HalfSide { get; set; }

	/// <summary>
	/// Casts the session's rule, so any other rule type throws InvalidCastException here.
	/// </summary>
	public MatchPairEvolveRule Rule
	{
		get { return (MatchPairEvolveRule)SessionInfo.current.rule; }
	}
	
	/// <summary>
	/// Reported by destroyReward. It is reset to 1 on load and replaced when the chip evolves on a
	/// place.
	/// </summary>
	int score = 1;

	/// <summary>
	/// Shared by both setup paths. The rule registration comes last, so the chip already has fresh
	/// sprites and the Loading state when the rule receives it.
	/// </summary>
	void LoadCommon()
	{
		IsTarget = false;
		HalfSide = 0;

		LoadIcon();

		LoadAction();

		Rule.PlaceItOnUndealt(this);
	}

	public EvolveChipPlace Place { get { return mPlace; } }

	/// <summary>
	/// Goes through the rule; mPlace itself is only cleared when the rule calls back OnUnplaced.
	/// </summary>
	void RemoveFromPlace()
	{
		if (Place != null)
			Rule.UnplaceIt(this);
	}
	
	/// <summary>
	/// Leaves any current place through the rule before taking the new one.
	/// </summary>
	public void OnPlaced(EvolveChipPlace place)
	{
		RemoveFromPlace();
		mPlace = place;
		IsTarget = place.IsStepTarget;
	}

	public void OnUnplaced()
	{
		mPlace = null;
	}

	#region Action

	/// <summary>
	/// Loading lasts until SetLoaded. Killed has no case in the switch, so a killed chip does
	/// nothing further in ProcessAction.
	/// </summary>
	public enum Actions
	{
		Loading,
		Undealt, OnPlace, Selected, PrepareJoining, Joining, Disappearing, Evolving, Collecting, CoinCollecting, Killed
	}

	public Actions Action { get; private set; }
	public Vector2 ActionOffset { get; private set; }
	public Vector2 ActionScale { get; private set; }
	public float ActionRotationRatio { get; private set; }
	/// <summary>
	/// Seconds spent in the current action; ProcessAction resets it on every change.
	/// </summary>
	float actionTimer = 0;
	/// <summary>
	/// Periods of the two selection sines, in seconds.
	/// </summary>
	float actionTime = 0;
	float actionTime2 = 0;
	float actionSinSign1 = 1;
	float actionSinSign2 = 1;

	/// <summary>
	/// Start and target pose for the Joining move, captured in PrepareJoining and GoJoiningAt.
	/// </summary>
	float actionStartRotation = 0;
	float actionTargetRotation = 0;

	int actionTargetOrder = 0;
	Vector3 actionStartPos = Vector3.zero;
	Vector3 actionTargetPos = Vector3.zero;

	Vector2 highlightOffset = Vector2.zero;
	float highlightRotation = 0;
	float highlightScale = 1;

	/// <summary>
	/// Pose, step and layer currently drawn by the main sprite pair.
	/// </summary>
	Vector3 iconPos = Vector3.zero;
	float iconRotation = 0;
	int iconOrder = 0;
	bool iconSortingLayerOnForeground = false;
	Vector3 iconScale = Vector3.one;
	EvolveChipStep iconStep = null;
	int iconHalfSide = 0;

	/// <summary>
	/// State of the cloned pair faded in over the main one. nextTransparency is fade progress from
	/// 0 to 1, and nextTransparencyMax is the progress at which the clone becomes fully opaque.
	/// </summary>
	bool nextIsProcessing = false;
	AnySprite nextBaseSprite = null;
	AnySprite nextShadowSprite = null;
	float nextTransparency = 0;
	float nextTransparencyMax = 1;
	EvolveChipStep nextStep = null;
	int nextOrder = 0;
	bool nextSortingLayerOnForeground = false;
	float nextRotation = 0;
	int nextHalfSide = 0;

	/// <summary>
	/// Returns the action and highlight transforms to rest and sets the reward back to 1.
	/// </summary>
	void LoadAction()
	{
		Action = Actions.Loading;
		ActionOffset = Vector2.zero;
		ActionScale = Vector2.one;
		ActionRotationRatio = 1;

		highlightOffset = Vector2.zero;
		highlightRotation = 0;
		highlightScale = 1;

		score = 1;
	}

	/// <summary>
	/// Only leaves Loading; later calls are ignored.
	/// </summary>
	public void SetLoaded()
	{
		if (Action != Actions.Loading)
			return;
		ProcessAction(Actions.Undealt);
	}

	/// <summary>
	/// Accepted only from OnPlace or Selected.
	/// </summary>
	public void PrepareJoining()
	{
		if(Action != Actions.OnPlace && Action != Actions.Selected)
			return;
		ProcessAction(Actions.PrepareJoining);
	}

    /// <summary>
    /// Ignored unless PrepareJoining ran first, because that step captures the start pose and the
    /// target order.
    /// </summary>
    public void GoJoiningAt(Vector3 pos, float rotation, bool isEvolving)
	{
		if (Action != Actions.PrepareJoining)
			return;
		
		actionTargetPos = pos;
		actionTargetRotation = rotation;
		ProcessAction(Actions.Joining);
	}

	/// <summary>
	/// Only a coin that is resting on its place or selected can be collected.
	/// </summary>
	public void CollectCoin()
	{
		if(!IsCoin)
			return;

		if (Action != Actions.OnPlace && Action != Actions.Selected)
			return;

		ProcessAction(Actions.CoinCollecting);
	}

	/// <summary>
	/// Returns false when already at rest, so callers know whether a redraw is needed. Each
	/// component snaps to rest within 0.01, which ends the otherwise endless exponential approach.
	/// </summary>
	private bool DegradeActionTransformations(float time)
	{
		if (ActionOffset == Vector2.zero && ActionScale == Vector2.one && ActionRotationRatio == 1)
			return false;

		float ratio = Mathf.Min(1, time / CooldownTime);

		ActionOffset = Vector2.Lerp(ActionOffset, Vector2.zero, ratio);
		ActionScale = Vector2.Lerp(ActionScale, Vector2.one, ratio);
		ActionRotationRatio = Mathf.Lerp(ActionRotationRatio, 1, ratio);

		if (ActionOffset.magnitude <= 0.01f)
			ActionOffset = Vector2.zero;
		if (Mathf.Abs(ActionScale.x - 1) <= 0.01f)
			if (Mathf.Abs(ActionScale.y - 1) <= 0.01f)
				ActionScale = Vector2.one;
		if (Mathf.Abs(ActionRotationRatio - 1) <= 0.01f)
			ActionRotationRatio = 1;

		return true;
	}

	/// <summary>
	/// Same decay as the action transforms, but the scale snaps at the tighter 0.001 and the rest
	/// rotation is 0.
	/// </summary>
	private bool DegradeHighlightTransformations(float time)
	{
		if (highlightOffset == Vector2.zero && highlightScale == 1 && highlightRotation == 0)
			return false;

		float ratio = Mathf.Min(1, time / CooldownTime);

		highlightOffset = Vector2.Lerp(highlightOffset, Vector2.zero, ratio);
		highlightScale = Mathf.Lerp(highlightScale, 1, ratio);
		highlightRotation = Mathf.Lerp(highlightRotation, 0, ratio);

		if (highlightOffset.magnitude <= 0.01f)
			highlightOffset = Vector2.zero;
		if(Mathf.Abs(highlightRotation) <= 0.01f)
			highlightRotation = 0;
		if (Mathf.Abs(highlightScale - 1) <= 0.001f)
			highlightScale = 1;

		return true;
	}

	/// <summary>
	/// While OnPlace and not fading, offset and rotation follow ratio and scale follows ratioLoop
	/// toward the rule's highlight values. Any other state forces a fade back to rest.
	/// </summary>
	public void ProcessHighlight(float ratio, float ratioLoop, bool isFadingOut, float time)
	{
		if (Action != Actions.OnPlace)
		{
			isFadingOut = true;
			ratio = 0;
		}
		if (!isFadingOut)
		{
			highlightOffset = Rule.HighlightOffset * ratio;
			highlightScale = Mathf.Lerp(1, Rule.HighlightScale, ratioLoop);
			highlightRotation = Mathf.Lerp(0, Rule.HighlightRotation, ratio);
		}
		else
		{
			float r = Mathf.Min(1, time / CooldownTime);

			highlightOffset = Vector2.Lerp(highlightOffset, Vector2.zero, r);
			highlightScale = Mathf.Lerp(highlightScale, 1, r);
			highlightRotation = Mathf.Lerp(highlightRotation, 0, r);
		}
		
	}
	
	void UpdateAction(float time)
	{
		ProcessAction(Action, time);
	}

	public void ProcessAction(float time = 0)
	{
		ProcessAction(Action, time);
	}

	/// <summary>
	/// When a case changes Action, the loop runs again with time 0, so the new state does its
	/// first-time work in the same frame. For example, an Undealt chip on a dealt place becomes
	/// OnPlace, then Selected if the rule has its place selected.
	/// </summary>
	void ProcessAction(Actions newAction, float time = 0)
	{
		Actions previous = Action;
		Action = newAction;

		while (true)
		{
			// Frame time is counted only on the first pass, because later passes run with time set
			// to 0.
			actionTimer += time;

			bool firstTime = false;

			if (Action != previous)
			{
				previous = Action;
				actionTimer = 0;
				firstTime = true;
			}
			
			// In OnPlace the highlight is driven by ProcessHighlight instead of decaying.
			if (Action != Actions.OnPlace)
				DegradeHighlightTransformations(time);

			switch (Action)
			{
				case Actions.Loading:
					break;
				case Actions.Undealt:
					if (Place != null && Place.IsDealt)
					{
						Action = Actions.OnPlace;
						break;
					}
					// Entering Undealt redraws once; RefreshIcon hides everything in this state.
					if (firstTime)
						RefreshIcon();
					break;
				case Actions.OnPlace:
					if (Place == null)
					{
						Action = Actions.Undealt;
						break;
					}
					if (!Place.IsDealt)
					{
						Action = Actions.Undealt;
						break;
					}

					// The icon is redrawn only when the place pose or step changed or some
					// transform is still away from rest.
					bool isStepChanged = SetIconByPlace();
					isStepChanged |= DegradeActionTransformations(time);

					if (highlightOffset != Vector2.zero)
						isStepChanged = true;
					if (highlightRotation != 0)
						isStepChanged = true;
					if (highlightScale != 1)
						isStepChanged = true;

					if (isStepChanged)
						RefreshIcon();

					if (Rule.IsSelected(Place))
						Action = Actions.Selected;

					break;
				case Actions.Selected:
					if (Place == null)
					{
						Action = Actions.Undealt;
						break;
					}
					if (!Place.IsDealt)
					{
						Action = Actions.Undealt;
						break;
					}

					if(firstTime)
					{
						// Random periods and signs keep several selected chips from wobbling in
						// phase.
						actionTime = SelectionLoopTimeRange.GetValue(ALVAVOService.RandomRange());
						actionTime2 = SelectionLoopTimeRange.GetValue(ALVAVOService.RandomRange());

						actionSinSign1 = ALVAVOService.RandomRange() < 0.5f ? 1 : -1;
						actionSinSign2 = ALVAVOService.RandomRange() < 0.5f ? 1 : -1;
					}

					// s1 squashes the chip: x grows while y shrinks. With SelectionScaleRatio 0.1
					// and s1 = 1 the scale is (1.1, 0.9).
					float s1 = actionSinSign1 * Mathf.Sin(actionTimer / actionTime * 2 * Mathf.PI);
					float s2 = actionSinSign2 * Mathf.Sin(actionTimer / actionTime2 * 2 * Mathf.PI);

					ActionScale = new Vector2(1 + SelectionScaleRatio * s1, 1 - SelectionScaleRatio * s1);
					ActionOffset = new Vector2(SelectionOffset.x * s1, SelectionOffset.y * s2);
										
					// During a cross-fade only the cloned pair is redrawn, and the fade takes 0.25
					// s. Selection is checked again only after the fade ends.
					if (nextIsProcessing)
					{
						nextTransparency += time / 0.25f;

						SetIconByPlace();
						RefreshIcon(true);

						if (nextTransparency >= 1)
						{
							nextIsProcessing = false;
							nextTransparency = 0;
						}
						else
							break;
					}
					else
					{
						if (!Rule.IsSelected(Place))
						{
							Action = Actions.OnPlace;
							break;
						}
						
						// A change in the place's sort order starts a fade to the cloned pair at
						// the new order.
						if (Place.Order != iconOrder)
						{
							SetNextFromPlace();
							nextIsProcessing = true;
							nextTransparency = 0;
							nextTransparencyMax = 0.5f;
							break;
						}
					}

					SetIconByPlace();
					RefreshIcon();

					break;
				case Actions.PrepareJoining:
					// Deselects the place and records the current pose as the start of the join
					// move.
					if (firstTime)
					{
						Rule.DeselectChip(Place);

						actionStartPos = iconPos;
						actionStartRotation = iconRotation;
						actionTargetOrder = Place.Order;
						SetNextFromPlace();
					}
					break;
				case Actions.Joining:
					if (firstTime)
					{
						// The cloned pair moves to the Foreground layer. Because that flag is set
						// just above, a cross-fade always starts here.
						nextOrder = Place != null ? Place.Order : actionTargetOrder;
						nextSortingLayerOnForeground = true;
						if (iconOrder != nextOrder || nextSortingLayerOnForeground)
						{
							nextIsProcessing = true;
							nextTransparency = 0;
							nextTransparencyMax = 0.5f;
						}
					}

					DegradeActionTransformations(time);

					// The join move lasts 0.3 s.
					float ratio = (actionTimer / 0.3f).GetSmoothRatio();
					
					iconPos = Vector3.Lerp(actionStartPos, actionTargetPos, ratio);
					// Rotation is interpolated only when the rule is not evolving.
					if (!Rule.IsEvolving)
						iconRotation = Mathf.Lerp(actionStartRotation, actionTargetRotation, ratio);

					nextRotation = iconRotation;

					if (nextIsProcessing)
					{
						nextTransparency += time / 0.25f;

						RefreshIcon();

						if (nextTransparency >= 1)
						{
							nextIsProcessing = false;
							nextTransparency = 0;

							// After the fade, the main pair takes over the cloned pair's order and
							// layer.
							iconOrder = nextOrder;
							iconSortingLayerOnForeground = nextSortingLayerOnForeground;
						}
						else
						{
							break;
						}
					}

					RefreshIcon();

					// At 0.3 s the pose snaps to the target, the final rotation is written back to
					// the place, and evolving begins.
					if (actionTimer >= 0.3f)
					{
						iconPos = actionTargetPos;
						if (!Rule.IsEvolving)
						{
							iconRotation = actionTargetRotation;
							if (Place != null)
								Place.Rotation = iconRotation;
						}
						nextRotation = iconRotation;
						Action = Actions.Evolving;
					}
					break;
				case Actions.Evolving:
					// Without a place the chip disappears, unless the rule matches halves.
					if (Place == null && !Rule.IsMatchingHalves)
					{
						Action = Actions.Disappearing;
						break;
					}

					if (firstTime)
					{
						HalfSide = 0;
						SetNextFromPlace();
						nextIsProcessing = true;
						nextTransparency = 0;
						nextTransparencyMax = 0.5f;
						
						if (Place != null)
						{
							Rule.MakeCollectingEffect(this);

							// A step score above 1 is used as is; otherwise the rule computes the
							// reward. For example, Step.Score 3 adds 3 points.
							score = Step.Score > 1 ? Step.Score : Rule.ProcessScoreOnCollectingChip(this);
							SessionInfo.current.AddScorePoint(score);
							ScoreEffect.ShowScore(Place.transform.position, score, ItemColor.Purple, 1, null);
						}
					}

					nextTransparency += time / 0.25f;

					RefreshIcon();

					if (nextTransparency < 1)
						break;

					nextIsProcessing = false;
					nextTransparency = 0;

					SetIconByPlace();
					RefreshIcon();

					// After the fade, a target chip goes to Collecting. Otherwise it auto-selects
					// its place when nothing is selected and the place is selectable.
					if (Place != null)
					{
						Action = Actions.OnPlace;
						if (Rule.IsTargetChip(Place))
						{
							Action = Actions.Collecting;
							break;
						}
						if (!Rule.IsSelected(null))
						{
							if (Rule.IsSelectable(Place))
								Rule.SelectChip(Place);
						}
					}
					else
						Action = Actions.Disappearing;

					break;
				case Actions.Disappearing:
					// Action is set to Killed before Hide, so the loop stops after this pass.
					if(firstTime)
					{
						RemoveFromPlace();
						Action = Actions.Killed;
						Hide();
					}
					break;
				case Actions.Collecting:
					// Waits at least 0.5 s and until the rule is in Wait mode. It then undeals the
					// place, kills the chip and returns the rule to Matching.
					if (Place == null)
						Action = Actions.Undealt;
					else
						if (actionTimer >= 0.5f)
						{
							if (Rule.GetMode() == PlayingMode.Wait)
							{
								Rule.UndealPlace(Place);
								Action = Actions.Killed;
								Hit(null);
								Rule.SetMode(PlayingMode.Matching);
							}
						}
					break;
				case Actions.CoinCollecting:
					// Collects like evolving, but the fade runs over 1 s and the chip is removed
					// once it ends.
					if (firstTime)
					{
						SetIconByPlace();

						nextOrder = Place != null ? Place.Order : actionTargetOrder;
						nextSortingLayerOnForeground = true;
						if (iconOrder != nextOrder || nextSortingLayerOnForeground)
						{
							nextIsProcessing = true;
							nextTransparency = 0;
							nextTransparencyMax = 0.5f;
						}

						Rule.MakeCollectingEffect(this);

						// Coins always score their step's Score, without asking the rule.
						SessionInfo.current.AddScorePoint(Step.Score);
						ScoreEffect.ShowScore(Place.transform.position, Step.Score, ItemColor.Purple, 1, null);
					}

					DegradeActionTransformations(time);

					nextTransparency += time / 1;

					RefreshIcon();

					if (nextTransparency < 1)
						break;

					nextIsProcessing = false;
					nextTransparency = 0;

					SetIconByPlace();
					RefreshIcon();

					RemoveFromPlace();
					Action = Actions.Killed;
					Hide();

					break;
			}

			// The loop ends once a pass leaves the state unchanged.
			if (Action == previous)
				break;
			time = 0;
		}
	}

	#endregion

	#region Icon

	/// <summary>
	/// Hides the main sprites and collider, clears the cached color and step, and builds the cloned
	/// pair from BaseSprite and ShadowSprite under the same parents.
	/// </summary>
	void LoadIcon()
	{
		mColor = null;

		if (IconContainer != null)
			IconContainer.gameObject.SetActive(false);
		if (BaseSprite != null)
			BaseSprite.gameObject.SetActive(false);
		if (ShadowSprite != null)
			ShadowSprite.gameObject.SetActive(false);
		
		if (mCollider != null)
			mCollider.enabled = false;
		
		iconStep = null;

		nextIsProcessing = false;

		if (BaseSprite != null)
		{
			nextBaseSprite = BaseSprite.InstantiateAndLoad<AnySprite>(BaseSprite.transform.parent);
			nextBaseSprite.gameObject.SetActive(false);
		}
		if (ShadowSprite != null)
		{
			nextShadowSprite = ShadowSprite.InstantiateAndLoad<AnySprite>(ShadowSprite.transform.parent);
			nextShadowSprite.gameObject.SetActive(false);
		}

		nextTransparency = 0;
		nextStep = null;
	}

	public void RefreshOnDealing()
	{
		SetIconByPlace();
	}

	/// <summary>
	/// Returns true when anything differs from the place, which tells OnPlace to redraw. The
	/// container is reparented with worldPositionStays false, so it takes the place's local frame.
	/// </summary>
	public bool SetIconByPlace()
	{
		if (Place == null)
			return false;

		if (Place.Pos == iconPos && Place.Rotation == iconRotation && iconOrder == Place.Order && iconScale == Vector3.one && IconContainer.transform.parent == Place.transform && iconStep == Step && iconHalfSide == HalfSide)
			return false;

		iconPos = Place.Pos;
		iconRotation = Place.Rotation;
		iconOrder = Place.Order;
		iconSortingLayerOnForeground = false;
		iconScale = Vector3.one;

		if (IconContainer.transform.parent != Place.transform)
			IconContainer.transform.SetParent(Place.transform, false);

		if (iconStep != Step || iconHalfSide != HalfSide)
		{
			iconStep = Step;
			iconHalfSide = HalfSide;

			Sprite baseSprite, shadowSprite;

			// The step needs a Halves set for the half side to matter; otherwise the whole sprites
			// are used.
			if(iconHalfSide > 0 && iconStep.Halves != null)
			{
				baseSprite = iconHalfSide == 1 ? iconStep.Halves.Base1Sprite : iconStep.Halves.Base2Sprite;
				shadowSprite = iconHalfSide == 1 ? iconStep.Halves.Shadow1Sprite : iconStep.Halves.Shadow2Sprite;
			}
			else
			{
				baseSprite = iconStep.BaseSprite;
				shadowSprite = iconStep.ShadowSprite;
			}

			// A null sprite in the step leaves the previous sprite on the renderer.
			if (BaseSprite != null && baseSprite != null)
				BaseSprite.Sprite = baseSprite;

			if (ShadowSprite != null && shadowSprite != null)
				ShadowSprite.Sprite = shadowSprite;

			// The hit collider is rebuilt only when the step or half side changes. An invisible
			// clone of the base, optionally showing the step's ColliderSprite, gets a trigger
			// PolygonCollider2D shaped to that sprite.
			if (BaseSprite != null)
			{
				mCollider = mCollider.Destroy();

				AnySprite cSprite = BaseSprite.Instantiate<AnySprite>(BaseSprite.transform);
				cSprite.transform.ResetTransform();		
				if (iconStep.ColliderSprite != null)
					cSprite.Sprite = iconStep.ColliderSprite;
				mCollider = cSprite.AddOneComponent<PolygonCollider2D>();
				mCollider.enabled = true;
				mCollider.isTrigger = true;
				cSprite.SpriteRenderer.enabled = false;
			}
		}

		return true;
	}

	/// <summary>
	/// Skipped while a fade is running, so the fade target cannot change midway.
	/// </summary>
	void SetNextFromPlace()
	{
		if(nextIsProcessing || Place == null)
			return;

		nextOrder = Place.Order;
		nextSortingLayerOnForeground = false;
		nextRotation = Place.Rotation;

		if (nextStep != Step || nextHalfSide != HalfSide)
		{
			nextStep = Step;
			nextHalfSide = HalfSide;

			Sprite baseSprite, shadowSprite;

			if (nextHalfSide > 0 && nextStep.Halves != null)
			{
				baseSprite = nextHalfSide == 1 ? nextStep.Halves.Base1Sprite : nextStep.Halves.Base2Sprite;
				shadowSprite = nextHalfSide == 1 ? nextStep.Halves.Shadow1Sprite : nextStep.Halves.Shadow2Sprite;
			}
			else
			{
				baseSprite = nextStep.BaseSprite;
				shadowSprite = nextStep.ShadowSprite;
			}

			if (nextBaseSprite != null && baseSprite != null)
				nextBaseSprite.Sprite = baseSprite;

			if (nextShadowSprite != null && shadowSprite != null)
				nextShadowSprite.Sprite = shadowSprite;
		}
	}

	/// <summary>
	/// Hides everything when the chip has no color, is loading or undealt, or is being destroyed.
	/// With isNextOnly, only the cloned pair is touched.
	/// </summary>
	public void RefreshIcon(bool isNextOnly = false)
	{
		if (Color == null || Action == Actions.Loading || Action == Actions.Undealt || destroying)
		{
			HideIcons(isNextOnly);
			return;
		}

		Vector3 pos = iconPos + (Vector3)(IconOffset + ActionOffset + highlightOffset);
		Vector3 scale = Vector3.Scale((Vector3)ActionScale * IconScale * highlightScale, iconScale);
		scale.z = 1;

		// The final angle is iconRotation × range × ActionRotationRatio × the step's RotationRange
		// + highlightRotation. For example, 10 × 1 × 1 × 0.5 + 2 gives 7 degrees.
		float rotationRange = (Rule.IsMatchingHalves ? HalvesRotationRange : RotationRange) * ActionRotationRatio;
		float rotation = highlightRotation;

		if (IconContainer != null)
		{
			IconContainer.gameObject.SetActive(true);
			IconContainer.transform.position = pos;
			IconContainer.transform.localScale = scale;
		}

		float currentTransparency, nextTransparencyCurrent, nextShadowTransparency;

		// With a max of 0.5, the clone fades in over the first half of the progress and the old
		// pair fades out over the second. At 0.25 the old pair is at 1 and the clone at 0.5; at
		// 0.75 the old pair is at 0.5 and the clone at 1. With a max of 1 the fade is a plain
		// linear swap.
		if(nextTransparencyMax < 1)
		{
			// When progress is 1 this gives 0, and the clamp keeps the value between 0 and 1.
			currentTransparency = Mathf.Clamp01((1 - nextTransparency) / (1 - nextTransparencyMax));
			nextTransparencyCurrent = Mathf.Min(1, nextTransparency / nextTransparencyMax);
			nextShadowTransparency = 1 - currentTransparency;
		}
		else
		{
			currentTransparency = 1 - nextTransparency;
			nextTransparencyCurrent = nextTransparency;
			nextShadowTransparency = nextTransparency;
		}

		if (!isNextOnly)
		{
			if (BaseSprite != null)
			{
				if (iconStep == null)
					BaseSprite.gameObject.SetActive(false);
				else
				{
					BaseSprite.gameObject.SetActive(true);

					Vector3 baseSpriteOffset = iconStep.IconOffset;
					int order = iconOrder + BaseOrderOffset;

					if (iconHalfSide > 0 && iconStep.Halves != null)
					{
						baseSpriteOffset += (Vector3)(iconHalfSide == 1 ? iconStep.Halves.Base1Offset : iconStep.Halves.Base2Offset) * iconStep.IconScale;
						order += HalvesOffset;
					}

					BaseSprite.transform.localPosition = baseSpriteOffset;
					BaseSprite.transform.localRotation = Quaternion.Euler(0, 0, iconRotation * rotationRange * iconStep.RotationRange + rotation);
					BaseSprite.transform.localScale = Vector3.one * iconStep.IconScale;
					
					// The layer is only ever switched to Foreground here, never back.
					if (iconSortingLayerOnForeground && BaseSprite.SpriteRenderer.sortingLayerName != "Foreground")
						BaseSprite.SpriteRenderer.sortingLayerName = "Foreground";

					BaseSprite.SpriteRenderer.sortingOrder = order;
					BaseSprite.LocalTransparency = currentTransparency;
				}
			}

			if (ShadowSprite != null)
			{
				if (iconStep == null)
					ShadowSprite.gameObject.SetActive(false);
				else
				{
					ShadowSprite.gameObject.SetActive(true);

					Vector3 shadowOffset = (Vector3)iconStep.IconOffset + new Vector3(iconStep.ShadowOffset * ShadowOffset.x, iconStep.ShadowOffset * ShadowOffset.y, 0);
					int order = iconOrder + ShadowOrderOffset;

					if (iconHalfSide > 0 && iconStep.Halves != null)
					{
						shadowOffset += (Vector3)(iconHalfSide == 1 ? iconStep.Halves.Base1Offset : iconStep.Halves.Base2Offset) * iconStep.IconScale;
						order += HalvesOffset;
					}

					ShadowSprite.transform.localPosition = shadowOffset;
					ShadowSprite.transform.localRotation = Quaternion.Euler(0, 0, iconRotation * rotationRange * iconStep.RotationRange + rotation);
					ShadowSprite.transform.localScale = Vector3.one * iconStep.IconScale;
					
					if (iconSortingLayerOnForeground && ShadowSprite.SpriteRenderer.sortingLayerName != "Foreground")
						ShadowSprite.SpriteRenderer.sortingLayerName = "Foreground";

					ShadowSprite.SpriteRenderer.sortingOrder = order;
					ShadowSprite.LocalTransparency = currentTransparency;
				}
			}

			// The collider sits under BaseSprite, so it follows the main pair's visibility.
			if (mCollider != null)
				mCollider.gameObject.SetActive(iconStep != null);
		}

		if(nextBaseSprite != null)
		{
			if (nextStep == null)
				nextBaseSprite.gameObject.SetActive(false);
			else
			{
				nextBaseSprite.gameObject.SetActive(true);

				Vector3 baseSpriteOffset = nextStep.IconOffset;
				int order = nextOrder + BaseOrderOffset;

				if (nextHalfSide > 0 && nextStep.Halves != null)
				{
					baseSpriteOffset += (Vector3)(nextHalfSide == 1 ? nextStep.Halves.Base1Offset : nextStep.Halves.Base2Offset) * nextStep.IconScale;
					order += HalvesOffset;
				}

				nextBaseSprite.transform.localPosition = baseSpriteOffset;
				nextBaseSprite.transform.localRotation = Quaternion.Euler(0, 0, nextRotation * rotationRange * nextStep.RotationRange + rotation);
				nextBaseSprite.transform.localScale = Vector3.one * nextStep.IconScale;
				
				if (nextSortingLayerOnForeground && nextBaseSprite.SpriteRenderer.sortingLayerName != "Foreground")
					nextBaseSprite.SpriteRenderer.sortingLayerName = "Foreground";

				nextBaseSprite.SpriteRenderer.sortingOrder = order;
				nextBaseSprite.LocalTransparency = nextTransparencyCurrent;
			}
		}

		if (nextShadowSprite != null)
		{
			if (nextStep == null)
				nextShadowSprite.gameObject.SetActive(false);
			else
			{
				nextShadowSprite.gameObject.SetActive(true);
				
				Vector3 shadowOffset = (Vector3)nextStep.IconOffset + new Vector3(nextStep.ShadowOffset * ShadowOffset.x, nextStep.ShadowOffset * ShadowOffset.y, 0);
				int order = nextOrder + ShadowOrderOffset;

				if (nextHalfSide > 0 && nextStep.Halves != null)
				{
					shadowOffset += (Vector3)(nextHalfSide == 1 ? nextStep.Halves.Base1Offset : nextStep.Halves.Base2Offset) * nextStep.IconScale;
					order += HalvesOffset;
				}

				nextShadowSprite.transform.localPosition = shadowOffset;
				nextShadowSprite.transform.localRotation = Quaternion.Euler(0, 0, nextRotation * rotationRange * nextStep.RotationRange + rotation);
				nextShadowSprite.transform.localScale = Vector3.one * nextStep.IconScale;
				
				if (nextSortingLayerOnForeground && nextShadowSprite.SpriteRenderer.sortingLayerName != "Foreground")
					nextShadowSprite.SpriteRenderer.sortingLayerName = "Foreground";

				nextShadowSprite.SpriteRenderer.sortingOrder = order;
				nextShadowSprite.LocalTransparency = nextShadowTransparency;
			}
		}
	}

	/// <summary>
	/// Walks up from a hit collider's transform to the owning place; this works because the
	/// collider sits under the container, which is parented to the place.
	/// </summary>
	public static EvolveChipPlace GetChipPlaceFromColliderT(Transform t)
	{
		return t.GetAnyParent<EvolveChipPlace>();
	}

	private void HideIcons(bool isNextOnly = false)
	{
		if (!isNextOnly)
		{
			if (IconContainer != null)
				IconContainer.gameObject.SetActive(false);
			if (BaseSprite != null)
				BaseSprite.gameObject.SetActive(false);
			if (ShadowSprite != null)
				ShadowSprite.gameObject.SetActive(false);

			// The collider is destroyed rather than hidden; SetIconByPlace rebuilds it on the next
			// step change.
			mCollider = mCollider.Destroy();
		}

		if (nextBaseSprite != null)
			nextBaseSprite.gameObject.SetActive(false);
		if (nextShadowSprite != null)
			nextShadowSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns the container to the chip and leaves the base and shadow active inside the hidden
	/// container.
	/// </summary>
	public void KillIcons()
	{
		HideIcons(false);

		if (IconContainer != null)
		{
			IconContainer.transform.SetParent(transform, true);
			IconContainer.gameObject.SetActive(false);
		}
		if (BaseSprite != null)
			BaseSprite.gameObject.SetActive(true);
		if (ShadowSprite != null)
			ShadowSprite.gameObject.SetActive(true);
	}

	/// <summary>
	/// Clones the current base and shadow into a new container under parent, for a collection
	/// effect. The sort order defaults to -1 plus each layer's offset, and the effect is moved to
	/// the icon's position.
	/// </summary>
	public void CopyIcon(CollectionEffect effect, Transform parent, string sortingLayerName = null, int sortingOrder = -1)
	{
		if (parent == null)
			return;
		if (IconContainer == null)
		{
			LoadIcon();
			if (IconContainer == null)
				return;
		}
		
		effect.transform.position = IconContainer.transform.position;
		parent.rotation = IconContainer.transform.rotation;

		AnySprite container = Toolkit.CreateObject<PureSprite>("Icon", parent, true);
		container.transform.localScale = IconContainer.transform.lossyScale;

		if (BaseSprite != null)
		{
			AnySprite baseSprite = BaseSprite.Instantiate<AnySprite>(container.transform, true);
            baseSprite.name = "Base";
            baseSprite.SpriteRenderer.sortingLayerName = sortingLayerName;
			baseSprite.SpriteRenderer.sortingOrder = sortingOrder + BaseOrderOffset;
		}

		if (ShadowSprite != null)
		{
			AnySprite shadowSprite = ShadowSprite.Instantiate<AnySprite>(container.transform, true);
			shadowSprite.name = "Shadow";
			shadowSprite.SpriteRenderer.sortingLayerName = sortingLayerName;
			shadowSprite.SpriteRenderer.sortingOrder = sortingOrder + ShadowOrderOffset;
		}
	}

	#endregion
	
	#region IChip

	public ItemColor color
	{
		get
		{
			return _color;
		}
		set
		{
			_color = value;
		}
	}

	public int destroyReward
	{
		get
		{
			return score;
		}
	}

	/// <summary>
	/// Plays the destroy sound and animation, then yields each frame until the animation stops.
	/// </summary>
	public IEnumerator Destroying()
	{
		sound.Play("Destroying");
		animator.Play("Destroying");
		while (animator.IsPlaying("Destroying"))
			yield return 0;
	}

	#endregion

	#region ISlotContent

	/// <summary>
	/// Only under a match-pair-evolve profile: a chip named "O" fits when the rule is not evolving,
	/// and one named "E" when it is.
	/// </summary>
	public bool CanBeSetInNewSlot(LevelDesign profile, SlotSettings slot)
	{
		if(profile.type is MatchPairEvolveRule)
		{
			if (shortName == "O" && !((MatchPairEvolveRule)profile.type).IsEvolving)
				return true;
			if (shortName == "E" && ((MatchPairEvolveRule)profile.type).IsEvolving)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The repaint runs before LoadCommon so that LoadIcon's cache reset makes Color pick up the
	/// new color.
	/// </summary>
	public virtual void OnSetupByContentInfo(Slot slot, SlotContent info)
	{
		this.Repaint(info["color"].ItemColor);
		LoadCommon();
	}

	public virtual void OnSetup(Slot slot)
	{
		this.Repaint(SessionInfo.current.colorMask.Values.GetRandom());
		LoadCommon();
	}

	/// <summary>
	/// Only the color is saved, as its integer value; Deserialize parses it back into the slot
	/// content.
	/// </summary>
	public override void Serialize(XElement xContent)
	{
		xContent.Add(new XAttribute("color", (int)_color));
	}

	public override void Deserialize(XElement xContent, SlotContent slotContent)
	{
		slotContent["color"].ItemColor = (ItemColor)int.Parse(xContent.Attribute("color").Value);
	}

	/// <summary>
	/// The icons are detached and hidden before the base kill logic runs.
	/// </summary>
	public override void OnKill()
	{
		KillIcons();
		base.OnKill();
	}

	#endregion
	
	/// <summary>
	/// Advances the state machine by the frame's delta time.
	/// </summary>
	public void Update()
	{
		UpdateAction(Time.deltaTime);
	}
}
