/*
 * Runs a level in which chips lie as freely positioned, overlapping places on top of the board and
 * are cleared by joining chips of equal color and step. When the field is created, CreateChips
 * takes the chips parked in the undealt container and deals them in groups into the dealt
 * container. Each group gets random positions near board slots and a rising draw order, and in
 * evolving mode parent/child place trees are built so that a joined group rebuilds its parent.
 * Input from Control runs through BeginControlAt, DragControlTo and EndControlAt, which share
 * draggedChipPlace, draggedPoint and selectedChipPlace and finish in Joining. LoadPlaces must run
 * before CreateChips or any GetPlaces call, because those read the containers it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Union.Common;
using Yurowm.GameCore;
using System;
using Union.Visuals;
using UnityEngine.UI;

/// <summary>
/// Level rule that also answers menu filters through CheckFilter and lists its sound names through
/// GetSoundNames; the sound object it plays through comes from the base class.
/// </summary>
public class MatchPairEvolveRule : LevelRule, ILevelRuleFiltering, ISounded {

    // Settings
    public enum Types {
        /// <summary>
        /// MatchingPair deals MatchNumber same-color chips at once. Evolving first deals single
        /// chips at a color's last step and then hangs lower-step groups under them. MatchingHalves
        /// deals like MatchingPair but only for steps with valid Halves, and it gives the chips of
        /// a group distinct HalfSide values.
        /// </summary>
        MatchingPair,
        Evolving,
        MatchingHalves
    }
    public Types Type;

    public bool IsEvolving { get { return Type == Types.Evolving; } }
    public bool IsMatchingPair { get { return Type == Types.MatchingPair; } }
    public bool IsMatchingHalves { get { return Type == Types.MatchingHalves; } }

    /// <summary>
    /// Group size for dealing, hints and matching; the place-based Joining overload only joins when
    /// it is 2.
    /// </summary>
    public int MatchNumber = 2;
    /// <summary>
    /// Scales the minimum spacing between dealt chips of one color and step (chip diagonal times
    /// this), and times five gives the minimum distance used by AddEmptySlotToDrag.
    /// </summary>
    public int MatchingChipDistance = 1;
    /// <summary>
    /// Percentage of the 2^step chips that an evolving deal is charged against the remaining chip
    /// count; see the nCount step in CreateChips.
    /// </summary>
    public int EvolvingCutRatio = 75;
    /// <summary>
    /// Percent chance, per pair deal, of drawing a fresh color/step key instead of reusing a key
    /// that has already been dealt.
    /// </summary>
    public int PairMatchingUndealtRatio = 75;
    /// <summary>
    /// Order increment between dealt groups and for MovePlaceToTop; a higher order is treated as
    /// nearer the top.
    /// </summary>
    public int OrderStep = 4;
    /// <summary>
    /// Z change paired with each OrderStep; with the default negative value each raised place sits
    /// nearer the camera.
    /// </summary>
    public float ZStep = -0.01f;
    /// <summary>
    /// Random jitter around the chosen slot position, measured in slot sizes on each axis.
    /// </summary>
    public float Offset = 1;
    /// <summary>
    /// Slots closer than this many cells to the design's edge are ignored both when the field is
    /// measured and in IsActiveSlot.
    /// </summary>
    public int SlotBorder = 1;
    /// <summary>
    /// World distance the pointer must move after a press before the press becomes a drag.
    /// </summary>
    public float DraggingTreshold = 0.1f;
    /// <summary>
    /// One highlight cycle in seconds; HighlightOffsetLoop pulses of HighlightOffsetTime each are
    /// centered inside it by ProcessHighlight.
    /// </summary>
    public float HighlightLoopTime = 1f;
    public float HighlightOffsetTime = 0.1f;
    public int HighlightOffsetLoop = 2;
    public Vector2 HighlightOffset = Vector2.zero;
    public float HighlightScale = 1f;
    public float HintDelay = 25f;
    public ParticleSystem CollectingPx;
    public ParticleSystem CollectingMiniPx;
    public float CollectPxOffsetZ;
    public float CollectPxScale;
    public float HighlightRotation;
    /// <summary>
    /// Score per collected chip indexed by the current combo length; the index stops at the last
    /// entry.
    /// </summary>
    public int[] ComboScores = new int[] { 1, 2, 3, 5, 7, 10, 12, 15 };
    /// <summary>
    /// Seconds allowed between collections before the combo index falls back to zero.
    /// </summary>
    public float ComboScoreTimeLimit = 3f;

    // Control
    EvolveChipPlace draggedChipPlace;
    /// <summary>
    /// True once the current press has moved beyond DraggingTreshold; it is reset on every release.
    /// </summary>
    internal bool draggedIsStarted = false;
    /// <summary>
    /// Pointer position the dragged chip follows; it also serves as the default point stored by
    /// SelectChip.
    /// </summary>
    Vector2 draggedPoint = Vector2.zero;
    
    /// <summary>
    /// Resets highlight and combo state for a new field; it is called from OnFieldIsPrepared.
    /// </summary>
    void LoadControl() {
        isHighlighting = false;
            
        comboScoreTimer = 0f;
        comboScoreIndex = 0;
    }

    void BeginControlAt(EvolveChipPlace place, Vector2 point) {
        // A press on anything that cannot be picked up and is not the current selection clears the
        // selection and ends here. When nothing is selected a null place is equal to the
        // selection, so it falls through and only clears draggedChipPlace below.
        if (!IsSelectable(place) && place != selectedChipPlace) {
            DeselectChip();
            return;
        }
        // A press outside the shown hint fades the hint, unless a dialogue is open, in which case
        // the whole press is ignored.
        if (isHighlighting && !isHighlightingFading && !highlightingChipPlaces.Contains(place)) {
            if (Dialogue.IsShowing)
                return;
            HideHighlight();
        }
        // Coins are collected on the press itself, not on release or drag: the coin is selected,
        // raised above everything, collected, and the combo timer is restarted without advancing
        // the combo index.
        if (place != null && place.Chip != null && place.Chip.IsCoin) {
            if (ALVAVOService.main.xTestLog) {
                ALVAVOService.xTestPairMatched(place.Chip);
            }

            SelectChip(place);
            MovePlaceToTop(place);
            
            place.Chip.CollectCoin();

            sound.Play("Coin");
            comboScoreTimer = 0f;
            return;
        }
        // Plays the select sound only when no drag is running yet.
        if (!draggedIsStarted)
            sound.Play("Select");
        // Records the pressed place and start point; the drag does not begin until DragControlTo
        // sees enough movement.
        draggedChipPlace = place;
        draggedIsStarted = false;
        draggedPoint = point;
    }

    void DragControlTo(Vector2 point) {
        if (draggedChipPlace == null)
            return;
        // The first movement beyond the threshold starts the drag, selects the chip and raises it
        // above every other place.
        if (!draggedIsStarted) {
            if ((point - draggedPoint).magnitude < DraggingTreshold)
                return;
            draggedIsStarted = true;
            SelectChip(draggedChipPlace);
            MovePlaceToTop(draggedChipPlace); 
        }

        // The chip moves a quarter of the remaining gap each call to ease toward the pointer. For
        // example, with the pointer 4 units away it moves 1, and the next call moves 0.75 of the
        // remaining 3. draggedPoint advances by the unclamped delta even when FitChipPos pushes
        // the chip back inside the field.
        Vector2 delta = Vector2.Lerp(Vector2.zero, point - draggedPoint, 0.25f);
        draggedChipPlace.Pos += (Vector3)delta;
        draggedChipPlace.Pos = FitChipPos(draggedChipPlace.Chip, draggedChipPlace.Pos);
        draggedPoint += delta;                
        RefreshPlace(draggedChipPlace);
    }

    void EndControlAt(Vector2 point) {
        // Drag state is copied and cleared first, so Joining and SelectChip below run as if no
        // drag were active.
        EvolveChipPlace controlledChipPlace = draggedChipPlace;

        bool dragged = draggedIsStarted;

        draggedChipPlace = null;
        draggedIsStarted = false;

        // Tap-tap joining: a chip selected by an earlier release joins the chip just released.
        // When the same chip was dragged, it is also the selection and this returns false.
        if (Joining(selectedChipPlace, controlledChipPlace))
            return;
        // After a real drag, the nearest overlapping chip of the same color and step is tried as a
        // partner.
        if (dragged && controlledChipPlace != null) {
            EvolveChipPlace touchingPlace = FindTouchingChip(controlledChipPlace);

            if (touchingPlace != null) {
                if (ALVAVOService.main.xTestLog) {
                    ALVAVOService.xTestEvolveDragged(controlledChipPlace.Chip, true);
                }
                if (Joining(controlledChipPlace, touchingPlace))
                    return;
            }
            if (ALVAVOService.main.xTestLog) {
                ALVAVOService.xTestEvolveDragged(controlledChipPlace.Chip, false);
            }
        }

        // Falls back to leaving the chip where it is and selecting it, at the release point.
        if (dragged) 
            sound.Play("Unselect");
        SelectChip(controlledChipPlace, point);
    }

    public bool IsDragging() {
        return draggedIsStarted;
    }

    /// <summary>
    /// Checks the two places and joins their chips as a pair; it returns false when the places or
    /// chips are missing or identical, so the caller can go on to other handling.
    /// </summary>
    internal bool Joining(EvolveChipPlace selectedPlace, EvolveChipPlace controlledPlace) {
        if (MatchNumber != 2)
            return false;
        if (selectedPlace == null || controlledPlace == null)
            return false;
        if (selectedPlace == controlledPlace)
            return false;
        if (selectedPlace.Chip == null || controlledPlace.Chip == null)
            return false;

        // The released chip is passed first, so EvolveMatchingChips keeps its position and order
        // for the result.
        return Joining(new EvolveChip[] { controlledPlace.Chip, selectedPlace.Chip });
    }

    /// <summary>
    /// Joins chips when every chip matches the first in color and step and none is a coin, then
    /// merges them through EvolveMatchingChips and starts their joining animation. It returns true
    /// once the join has started.
    /// </summary>
    internal bool Joining(EvolveChip[] chips) {
        if (chips == null)
            return false;
        if (chips.Length < MatchNumber)
            return false;

        EvolveChip fChip = chips[0];
        for (int i = 1; i < chips.Length; i++) {
            // Each chip is compared only with the first one.
            if (fChip.color != chips[i].color || fChip.Place.StepIndex != chips[i].Place.StepIndex || fChip.IsCoin || chips[i].IsCoin)
                return false;
            if (IsMatchingHalves)
                if (fChip.HalfSide == chips[i].HalfSide)
                    return false;
        }
        
        DeselectChip();
        
        // Average rotation and position of the group. For two chips at x 1 and x 3 the center is x
        // 2, but a host place found below replaces this center.
        Vector3 center = Vector3.zero;
        float rotation = 0f;
        for (int i = 0; i < chips.Length; i++) {
            EvolveChipPlace chipPlace = chips[i].Place;
            
            // Each chip is raised in turn, so the group ends above all other places, each a step
            // above the one before.
            MovePlaceToTop(chipPlace);

            rotation += chipPlace.Rotation;
            center += chipPlace.Pos;
        }
        rotation /= chips.Length;
        center /= chips.Length;
        
        // Halves animate at zero rotation and share the first chip's order.
        if (IsMatchingHalves) {
            rotation = 0f;

            for (int i = 0; i < chips.Length; i++) {
                EvolveChipPlace chipPlace = chips[i].Place;
                chipPlace.Order = chips[0].Place.Order;
            }
        }

        for (int i = 0; i < chips.Length; i++)
            chips[i].PrepareJoining();

        // Index 0 makes the released chip's position and order survive on the host place.
        EvolveChip hostChip = EvolveMatchingChips(chips, 0);
        if (hostChip != null && hostChip.Place != null)
            center = hostChip.Place.Pos;

        if (ALVAVOService.main.xTestLog)
            ALVAVOService.xTestPairMatched(hostChip);

        for (int i = 0; i < chips.Length; i++) {
            // The last argument tells each chip whether the first chip became the host.
            chips[i].GoJoiningAt(center, rotation, hostChip == chips[0]);
        }
        
        if (hostChip != null) {
            if (hostChip.Place != null) {
                // A host on a step-target place plays the last-match sound; every other case plays
                // the ordinary match sound.
                if (hostChip.Place.IsStepTarget) {
                    sound.Play("LastMatch");
                } else {
                    sound.Play("Match");
                }
            } else {
                sound.Play("Match");
            }
        } else {
            sound.Play("Match");
        }
        return true;
    }

    /// <summary>
    /// Currently selected place, or null; it is set only through SelectChip and cleared through
    /// DeselectChip or UnplaceFrom.
    /// </summary>
    EvolveChipPlace selectedChipPlace;

    /// <summary>
    /// With no argument, reports whether anything is selected; otherwise reports whether that place
    /// is the selection.
    /// </summary>
    public bool IsSelected(EvolveChipPlace place = null) {
        if (place == null)
            return selectedChipPlace != null;
        else
            return selectedChipPlace == place;
    }

    /// <summary>
    /// Only chips whose action is OnPlace can be selected, so chips in other actions and empty
    /// places are refused.
    /// </summary>
    public bool IsSelectable(EvolveChipPlace place) {
        if (place == null)
            return false;
        if (place.Chip == null)
            return false;
        return place.Chip.Action == EvolveChip.Actions.OnPlace;
    }

    public void SelectChip(EvolveChipPlace place) {
        SelectChip(place, draggedPoint);
    }

    /// <summary>
    /// Selecting a different place always drops the old selection first, even when the new one
    /// turns out not to be selectable. Reselecting the same place only updates the stored point and
    /// refreshes it.
    /// </summary>
    public void SelectChip(EvolveChipPlace place, Vector2 point) {
        if (place == null)
            return;
        if (place != selectedChipPlace) {
            DeselectChip();
            if (!IsSelectable(place))
                return;
            selectedChipPlace = place;
        }

        draggedPoint = point;
        RefreshPlace(place);
        // Picking a chip from an auto-hiding hint fades the hint.
        if (isHighlighting && isHighlightingAutoHiding && highlightingChipPlaces.Contains(place))
            HideHighlight();
    }

    /// <summary>
    /// With an argument, clears the selection only when it is that place; without one, clears
    /// whatever is selected. The freed place is refreshed either way.
    /// </summary>
    public void DeselectChip(EvolveChipPlace place = null) {
        if (selectedChipPlace == null)
            return;
        if (place != null) {
            if (selectedChipPlace != place)
                return;
        } else
            place = selectedChipPlace;
        selectedChipPlace = null;
        RefreshPlace(place);
    }

    // Counters

    public int GetChipCounter() {
        // Dealt places holding any chip, coins included.
        return GetPlaces(GetPlacesFilters.Chip).Count;
    }

    public int GetCoinCounter() {
        return GetPlaces(GetPlacesFilters.Coin).Count;
    }

    /// <summary>
    /// In evolving mode the filter is OnPlace alone, so empty tree places count too; in pair modes
    /// only chip-holding places count. Pair modes mark both chips of a group as targets, so the
    /// count is halved: 6 target chips give 3. The result is -1 when no place passes the filter.
    /// </summary>
    public int GetTargetCounter() {
        List<EvolveChipPlace> places = GetPlaces(GetPlacesFilters.OnPlace | (IsEvolving ? GetPlacesFilters.All : GetPlacesFilters.Chip));
        if (places.Count > 0) {
            int counter = 0;
            foreach (EvolveChipPlace chipPlace in places)
                if (IsTargetPlace(chipPlace))
                    counter++;
            if (!IsEvolving)
                counter /= 2;
            return counter;
        }
        return -1;
    }
    public bool IsTargetPlace(EvolveChipPlace place) {
        if (place == null)
            return false;
        // Only places dealt without a parent are step targets; coins and evolving children are
        // dealt with false.
        return place.IsStepTarget;
    }

    public bool IsTargetChip(EvolveChipPlace place) {
        if (place == null)
            return false;
        // Uses the chip's own target flag when a chip is present, otherwise the place's flag.
        if (place.Chip == null)
            return IsTargetPlace(place);
        return place.Chip.IsTarget;
    }

    /// <summary>
    /// Groups selectable chip places by color and step; coins are left out. A dictionary passed in
    /// is extended rather than replaced.
    /// </summary>
    Dictionary<int, List<EvolveChipPlace>> GetMatchingPlaces(GetPlacesFilters filter, Dictionary<int, List<EvolveChipPlace>> matchingPlacesByColorAndStep= null) {
        if (matchingPlacesByColorAndStep == null)
            matchingPlacesByColorAndStep = new Dictionary<int, List<EvolveChipPlace>>();

        List<EvolveChipPlace> chipPlaces = GetPlaces(GetPlacesFilters.Chip | GetPlacesFilters.OnPlace);
        foreach (EvolveChipPlace chipPlace in chipPlaces) {
            if (chipPlace.Chip == null)
                continue;
            if (chipPlace.Chip.IsCoin)
                continue;

            // Key is color plus step times 100, so color value 3 at step 2 becomes 203; color
            // values from 0 to 99 keep the keys distinct.
            int key = (int)chipPlace.Chip.color + chipPlace.StepIndex * 100;

            List<EvolveChipPlace> pair;
            if (!matchingPlacesByColorAndStep.TryGetValue(key, out pair)) {
                pair = new List<EvolveChipPlace>();
                matchingPlacesByColorAndStep[key] = pair;
            }

            pair.Add(chipPlace);
        }

        return matchingPlacesByColorAndStep;
    }

    public List<EvolveChip> FindMatchingChips(bool isTopPair, bool isLimitedToMatchNumber, List<EvolveChip> chips = null) {
        return FindMatchingChips(isTopPair, isLimitedToMatchNumber ? MatchNumber : -1, chips);
    }

    /// <summary>
    /// Chooses the color/step group whose MatchNumber-th highest order is greatest, which favors
    /// the group whose top chips lie highest. It returns all of that group's chips, trimmed to
    /// limitNumber highest-order ones when a positive limit is given.
    /// </summary>
    public List<EvolveChip> FindMatchingChips(bool isTopPair, int limitNumber = -1, List<EvolveChip> chips = null) {
        if (chips == null)
            chips = new List<EvolveChip>();

        Dictionary<int, List<EvolveChipPlace>> pairs = GetMatchingPlaces(GetPlacesFilters.Chip);
        int resOrder = -1;
        List<EvolveChipPlace> choosenPair = null;
        foreach (KeyValuePair<int, List<EvolveChipPlace>> pair in pairs) {
            List<EvolveChipPlace> matchingChipPlaces = pair.Value;
            if (matchingChipPlaces.Count < MatchNumber)
                continue;

            // With MatchNumber 2, a group with orders 40, 20, 12 scores 20 and a group with 36, 32
            // scores 32, so the second group is chosen. Ties keep the group met first.
            var ordered = matchingChipPlaces.OrderByDescending(r => r.Order).ToArray();
            int minOrder = ordered[MatchNumber - 1].Order;

            if (resOrder < 0 || minOrder > resOrder) {
                choosenPair = matchingChipPlaces;
                resOrder = minOrder;
            }
        }

        // A passed-in list is cleared and refilled; trimming below replaces it with a new list, so
        // callers must use the return value.
        chips.Clear();
        if (choosenPair == null)
            return chips;

        foreach (EvolveChipPlace chipPlace in choosenPair) {
            chips.Add(chipPlace.Chip);
        }

        if (limitNumber > 0) {
            if (chips.Count > limitNumber) {
                chips = chips.OrderByDescending(r => r.Place.Order).ToList();
                chips.RemoveRange(limitNumber, chips.Count - limitNumber);
            }
        }

        return chips;
    }

    /// <summary>
    /// Collects dealt coins that are not covered: a zero-length raycast at each coin's collider
    /// position keeps the coin when it hits nothing or hits the coin's own place. Like
    /// FindMatchingChips, it trims to the highest orders when a positive limit is given.
    /// </summary>
    public List<EvolveChip> FindCoinChips(int limitNumber = -1, List<EvolveChip> chips = null) {
        if (chips == null)
            chips = new List<EvolveChip>();

        List<EvolveChipPlace> coinsChipPlaces = GetPlaces(GetPlacesFilters.Coin | GetPlacesFilters.OnPlace);
        foreach (EvolveChipPlace coinChipPlace in coinsChipPlaces) {
            var coinCollider = coinChipPlace.Chip.Collider;
            if (coinCollider == null)
                continue;

            // hit is a shared field that other raycasting methods also overwrite.
            hit = Physics2D.Raycast(coinCollider.transform.position, Vector2.zero);
            if (hit.transform != null) {
                EvolveChipPlace chipPlace = EvolveChip.GetChipPlaceFromColliderT(hit.transform);
                if (coinChipPlace != chipPlace)
                    continue;
            }
            chips.Add(coinChipPlace.Chip);
        }

        if (limitNumber > 0) {
            if (chips.Count > limitNumber) {
                chips = chips.OrderByDescending(r => r.Place.Order).ToList();
                chips.RemoveRange(limitNumber, chips.Count - limitNumber);
            }
        }

        return chips;
    }

    public List<int2> FindMatchingSlots(bool isTopPair, bool isLimitedToMatchNumber, List<int2> slots = null) {
        return FindMatchingSlots(isTopPair, isLimitedToMatchNumber ? MatchNumber : -1, slots);
    }

    public List<int2> FindMatchingSlots(bool isTopPair, int limitNumber, List<int2> slots = null) {
        if (slots == null)
            slots = new List<int2>();
        
        // The board positions of the same chips FindMatchingChips picks, in the same order.
        List<EvolveChip> chips = FindMatchingChips(isTopPair, limitNumber);

        slots.Clear();
        foreach (EvolveChip chip in chips) {
            slots.Add(chip.slot.position);
        }

        return slots;
    }

    public List<int2> FindCoinSlots(int limitNumber, List<int2> slots = null) {
        if (slots == null)
            slots = new List<int2>();

        // Board positions of the uncovered coins from FindCoinChips.
        List<EvolveChip> chips = FindCoinChips(limitNumber);
        
        slots.Clear();
        foreach (EvolveChip chip in chips) {
            slots.Add(chip.slot.position);
        }
        
        return slots;
    }

    // ADD EMPTY SLOT

    public void AddEmptySlotToDrag(List<int2> slots) {
        if (slots == null)
            return;
        if (slots.Count <= 0)
            return;

        // Reference points are the dealt place positions of the listed chips, or the slot's own
        // position when the slot holds no evolve chip; slots that do not exist are skipped.
        List<Vector2> addedPositions = new List<Vector2>();
        foreach (int2 slotPos in slots) {
            Slot slot = Slot.all.Get(slotPos);
            if (slot == null)
                continue;
            if (slot.chip != null && slot.chip is EvolveChip)
                addedPositions.Add((Vector2)((EvolveChip)slot.chip).Place.Pos);
            else
                addedPositions.Add(slot.transform.position);
        }

        // Find the nearest pos
        Slot ns = null;
        // Picks the empty slot closest to the reference points while staying at least 5 ×
        // MatchingChipDistance from every one of them. With a distance of 1 this means a squared
        // distance of at least 25. The chosen slot is appended to the list.
        float nsDist = -1f;
        float minDist = 5 * MatchingChipDistance;
        foreach (Slot slot in Slot.all.Values) {
            if (slot.chip != null)
                continue;

            Vector2 slotPos = (Vector2)slot.transform.position;

            // Squared distance to the nearest reference point; it stays -1 when there are no
            // reference points, which makes every slot fail the check below.
            float sqrDist = -1f;
            foreach (Vector2 pos in addedPositions) {
                float sqrdis = (pos - slotPos).sqrMagnitude;
                if (sqrdis < sqrDist || sqrDist < 0f)
                    sqrDist = sqrdis;
            }

            if (sqrDist < minDist * minDist)
                continue;

            if (nsDist < 0f || sqrDist < nsDist) {
                nsDist = sqrDist;
                ns = slot;
            }
        }
        if (ns != null)
            slots.Add(ns.position);
    }

    // HINT

    public void ShowHighlightOnSlots(List<int2> slots, bool isAutoHiding) {
        // Turns board positions into the evolve chips on them; slots without an evolve chip are
        // skipped.
        List<EvolveChip> chips = new List<EvolveChip>();
        if (slots != null)
            foreach (int2 slotPos in slots) {
                Slot slot = Slot.all[slotPos];
                if (slot == null)
                    continue;
                if (slot.chip == null || !(slot.chip is EvolveChip))
                    continue;

                chips.Add((EvolveChip)slot.chip);
            }
        ShowHighlightOnChips(chips, isAutoHiding);
    }

    /// <summary>
    /// Replaces any hint at once and clears the selection, then highlights at most MatchNumber of
    /// the given chips, keeping the highest-ordered ones. With no chips no hint starts.
    /// </summary>
    public void ShowHighlightOnChips(List<EvolveChip> chips, bool isAutoHiding) {
        KillHighlight();
        DeselectChip();

        if (chips == null)
            return;
        foreach (EvolveChip chip in chips)
            highlightingChipPlaces.Add(chip.Place);
        if (highlightingChipPlaces.Count <= 0)
            return;
        if (highlightingChipPlaces.Count > MatchNumber) {
            highlightingChipPlaces = highlightingChipPlaces.OrderByDescending(r => r.Order).ToList();
            highlightingChipPlaces.RemoveRange(MatchNumber, highlightingChipPlaces.Count - MatchNumber);
        }

        isHighlighting = true;
        highlightingTimer = 0f;
        isHighlightingFading = false;
        // Auto-hiding hints fade as soon as the player selects one of their chips.
        isHighlightingAutoHiding = isAutoHiding;
    }

    /// <summary>
    /// Starts a fade: ProcessHighlight ends the hint when the current cycle reaches
    /// HighlightLoopTime.
    /// </summary>
    public void HideHighlight() {
        if (!isHighlighting)
            return;

        isHighlightingFading = true;
        isHighlightingAutoHiding = false;
    }

    /// <summary>
    /// Ends a hint at once. One last processing pass with the fading flag set and no elapsed time
    /// lets each chip react before the list is cleared.
    /// </summary>
    public void KillHighlight() {
        if (!isHighlighting)
            return;

        isHighlightingFading = true;
        highlightingTimer = 0f;
        ProcessHighlight();
        isHighlighting = false;

        highlightingChipPlaces.Clear();

        isHighlightingFading = false;
        isHighlightingAutoHiding = false;
    }

    /// <summary>
    /// Places whose chips receive highlight updates each frame while isHighlighting is true.
    /// </summary>
    internal List<EvolveChipPlace> highlightingChipPlaces = new List<EvolveChipPlace>();
    internal bool isHighlighting = false;
    float highlightingTimer = 0;
    bool isHighlightingFading = false;
    bool isHighlightingAutoHiding = false;

    void UpdateHighlight() {
        ProcessHighlight(Time.deltaTime);
    }

    /// <summary>
    /// Advances the hint clock and drives each highlighted chip. Once a fading hint completes its
    /// cycle it is killed; otherwise the clock wraps.
    /// </summary>
    void ProcessHighlight(float time = 0f) {
        if (!isHighlighting)
            return;

        highlightingTimer += time;
        if (highlightingTimer >= HighlightLoopTime) {
            if (isHighlightingFading) {
                KillHighlight();
                return;
            }
            highlightingTimer %= HighlightLoopTime;
        }

        // Compute Local TIme
        float loopTime = HighlightOffsetLoop * HighlightOffsetTime;
        // Pulses sit centered in the cycle. With a loop of 1, an offset time of 0.1 and 2 offsets,
        // they run from 0.4 to 0.6. Outside that window localTimer is 0, inside it cycles twice.
        float startTime = HighlightLoopTime / 2 - loopTime / 2;
        if (startTime < 0)
            startTime = 0;
        float endTime = startTime + loopTime;
        if (endTime > HighlightLoopTime)
            endTime = HighlightLoopTime;

        float localTimer;
        if (highlightingTimer < startTime || highlightingTimer >= endTime)
            localTimer = 0;
        else
            localTimer = ((highlightingTimer - startTime) % HighlightOffsetTime).GetLoopRatio(HighlightOffsetTime);
        float timer = highlightingTimer.GetLoopRatio(HighlightLoopTime);

        foreach (EvolveChipPlace chipPlace in highlightingChipPlaces) {
            if (chipPlace.Chip == null)
                continue;
            
            // Each chip gets the pulse timer, the cycle timer, the fading flag and this call's
            // elapsed time.
            chipPlace.Chip.ProcessHighlight(localTimer, timer, isHighlightingFading, time);
        }
    }

    // SCORING

    float comboScoreTimer = 0;
    int comboScoreIndex = 0;

    void UpdateScore() {
        // Time since the last collection or coin tap; it is reset in ProcessScoreOnCollectingChip
        // and BeginControlAt.
        comboScoreTimer += Time.deltaTime;
    }

    /// <summary>
    /// Returns the score for a collected chip. A gap longer than ComboScoreTimeLimit restarts the
    /// combo at the first entry; otherwise the index advances until the last entry. Since
    /// LoadControl starts the timer at zero, a first collection within 3 seconds of loading already
    /// scores ComboScores[1], which is 2.
    /// </summary>
    public int ProcessScoreOnCollectingChip(EvolveChip chip) {
        if (chip == null || ComboScores.Length <= 0)
            return 0;

        if (comboScoreTimer > ComboScoreTimeLimit)
            comboScoreIndex = 0;
        else if (comboScoreIndex < ComboScores.Length - 1)
            comboScoreIndex++;
        
        comboScoreTimer = 0f;

        return ComboScores[comboScoreIndex];
    }

    // PLACES

    AnySprite placesContainer;
    /// <summary>
    /// Parent of places that exist but are not on the board; CreateChips reads its chips and kills
    /// the ones it does not deal.
    /// </summary>
    AnySprite undealtPlacesContainer;
    /// <summary>
    /// Parent of every dealt place; GetPlaces, GetTopPlace and EvolveMatchingChips search only
    /// here.
    /// </summary>
    AnySprite dealtPlacesContainer;

    RaycastHit2D hit;

    /// <summary>
    /// Buffer for Physics2D.OverlapCollider in FindTouchingChip; at most 300 overlaps are reported.
    /// </summary>
    Collider2D[] hitColliders = new Collider2D[300];
    ContactFilter2D hitFilter = new ContactFilter2D();

    /// <summary>
    /// Builds the place containers under the scene folder and stops both collecting effects. The
    /// undealt container is shifted 50 units left of its parent.
    /// </summary>
    void LoadPlaces() {
        // Lets trigger colliders count as overlaps in FindTouchingChip.
        hitFilter.useTriggers = true;

        placesContainer = Toolkit.CreateObject<PureSprite>("Places", MonoBehaviourAssistant<FieldAssistant>.main.sceneFolder, false);
        undealtPlacesContainer = Toolkit.CreateObject<PureSprite>("Undealt", placesContainer.transform, false);
        undealtPlacesContainer.transform.position = new Vector3(-50, 0, 0);
        dealtPlacesContainer = Toolkit.CreateObject<PureSprite>("Dealt", placesContainer.transform, false);
        
        // Cleaning Up
        if (CollectingPx != null)
            CollectingPx.Stop();
        if (CollectingMiniPx != null)
            CollectingMiniPx.Stop();
    }

    /// <summary>
    /// Stops the effects, clears the selection and removes every dealt place with a chip and every
    /// undealt place before destroying the container tree.
    /// </summary>
    void DeletePlaces() {
        if (CollectingPx != null)
            CollectingPx.Stop();
        if (CollectingMiniPx != null)
            CollectingMiniPx.Stop();

        DeselectChip();

	    List<EvolveChipPlace> chipPlaces = GetPlaces(GetPlacesFilters.Chip);
		foreach (EvolveChipPlace chipPlace in chipPlaces)
			RemovePlace(chipPlace);

		if (undealtPlacesContainer != null) {
			EvolveChipPlace[] undealtPlaces = undealtPlacesContainer.GetComponentsInChildren<EvolveChipPlace>(true);
			foreach (EvolveChipPlace chipPlace in undealtPlaces)
				RemovePlace(chipPlace);
		}

        placesContainer = placesContainer.Destroy();
        undealtPlacesContainer = null;
        dealtPlacesContainer = null;
    }

    /// <summary>
    /// Board positions where chips may be dealt; they are filled by PrepareField.
    /// </summary>
    List<Vector2> availablePositions = new List<Vector2>();
    /// <summary>
    /// Remaining deal positions per color/step key, shrunk as chips of that key are dealt so later
    /// chips spread out.
    /// </summary>
    Dictionary<int, List<Vector2>> availablePositionsByColorAndStep = new Dictionary<int, List<Vector2>>();
    Vector2 fieldCenter = Vector2.zero;
    Vector2 fieldMin = Vector2.zero;
    Vector2 fieldMax = Vector2.zero;
    Vector2 fieldSize = Vector2.zero;
    Vector2 slotSize = Vector2.one;

    /// <summary>
    /// Measures the playable field from active slots inside the border that hold a chip or a block.
    /// Only positions without a block become deal positions, but blocked slots still widen the
    /// bounds.
    /// </summary>
    private void PrepareField() {
        availablePositions.Clear();
        availablePositionsByColorAndStep.Clear();

        LevelDesign design = SessionInfo.current.design;

        fieldMin = Vector2.zero;
        fieldMax = Vector2.zero;
        bool firstMCheck = true;

        foreach (KeyValuePair<int2, Slot> slotPair in Slot.allActive) {
            int2 slotPos = slotPair.Key;
            if (SlotBorder > 0)
                if (slotPos.x < SlotBorder || slotPos.y < SlotBorder || slotPos.x >= design.width - SlotBorder || slotPos.y >= design.height - SlotBorder)
                    continue;

            Slot slot = slotPair.Value;
            if (slot.chip == null && slot.block == null)
                continue;

            Vector2 worldPos = slot.transform.position;
            if (slot.block == null)
                availablePositions.Add(worldPos);

            if (firstMCheck) {
                fieldMax = fieldMin = worldPos;
                firstMCheck = false;
            } else {
                if (worldPos.x < fieldMin.x)
                    fieldMin.x = worldPos.x;
                if (worldPos.y < fieldMin.y)
                    fieldMin.y = worldPos.y;
                if (worldPos.x > fieldMax.x)
                    fieldMax.x = worldPos.x;
                if (worldPos.y > fieldMax.y)
                    fieldMax.y = worldPos.y;
            }
        }

        // making appropriate field
        slotSize = Vector2.one * MonoBehaviourAssistant<Project>.main.slot_offset;
        // The bounds grow by half a slot on each side. With slot centers from x 0 to 6 and a slot
        // offset of 1, the field runs from -0.5 to 6.5 with size 7. When no slot qualifies, the
        // bounds are just one slot around the origin.
        fieldMin -= slotSize * .5f;
        fieldMax += slotSize * .5f;
        fieldCenter = (fieldMax + fieldMin) * .5f;
        fieldSize = fieldMax - fieldMin;
        // Evolving mode gets one extra slot of room below and half a slot above. fieldCenter and
        // fieldSize are already fixed at this point, so only FitChipPos sees the extra room.
        if (IsEvolving) {

            fieldMin.y -= slotSize.y;
            fieldMax.y += slotSize.y / 2;
        }
    }

    /// <summary>
    /// Names a place and its chip from step, color and board position, for example
    /// "place-2-&lt;color&gt;-3x4", with "-coin" appended for coins.
    /// </summary>
    void SetPlaceName(EvolveChipPlace place) {
        if (place == null)
            return;

        string name = string.Empty;
        if (place.StepIndex >= 0)
            name += "-" + place.StepIndex;
        if (place.Chip != null) {
            name += "-" + place.Chip.color.ToString() + "-" + place.Chip.slot.position.x + "x" + place.Chip.slot.position.y;
            if (place.Chip.IsCoin)
                name += "-coin";
        }

        place.name = "place" + name;
        if (place.Chip != null)
            place.Chip.name = "chip" + name;
    }

    /// <summary>
    /// Moves a chip out of any place into a fresh undealt place with step 0, no parent and
    /// MatchNumber empty child slots.
    /// </summary>
    public void PlaceItOnUndealt(EvolveChip chip) {
        if (chip == null)
            return;
        UnplaceIt(chip);

        EvolveChipPlace chipPlace = Toolkit.CreateObject<EvolveChipPlace>("place (empty)", undealtPlacesContainer.transform, false);
        chipPlace.AddOneComponent<PureSprite>();
        chipPlace.IsDealt = false;
        chipPlace.Parent = null;
        chipPlace.Children = new EvolveChipPlace[MatchNumber];
        chipPlace.StepIndex = 0;
        chipPlace.Color = ItemColor.Unknown;
        chipPlace.Pos = Vector3.zero;
        chipPlace.Order = 0;
        chipPlace.Rotation = 0;
        chipPlace.Chip = chip;

        chip.OnPlaced(chipPlace);
        
        SetPlaceName(chipPlace);
    }

    /// <summary>
    /// Empties a place and parks it, without its chip, under the undealt container.
    /// </summary>
    public void UndealPlace(EvolveChipPlace place) {
        if (place == null)
            return;
        UnplaceFrom(place);
        place.IsDealt = false;
        place.transform.SetParent(undealtPlacesContainer.transform);
    }

    /// <summary>
    /// Puts the chip into the given place and cuts that place's links to its children, since a
    /// place holding a chip no longer waits for a group below it.
    /// </summary>
    public void MoveChipToOtherPlace(EvolveChip chip, EvolveChipPlace place) {
        if (chip == null || place == null)
            return;
        if (chip.Place == place)
            return;

        UnplaceIt(chip);

        place.Chip = chip;
        chip.OnPlaced(place);

        for (int i = 0; i < place.Children.Length; i++) {
            EvolveChipPlace child = place.Children[i];
            if (child == null)
                continue;
            child.Parent = null;
            place.Children[i] = null;
        }

        SetPlaceName(place);
    }

    /// <summary>
    /// Syncs the place's transform to Pos, renames it and lets the chip update its action; undealt
    /// places are left untouched.
    /// </summary>
    public void RefreshPlace(EvolveChipPlace place) {
        if (place == null)
            return;
        if (!place.IsDealt)
            return;

        place.transform.position = place.Pos;

        SetPlaceName(place);
        if (place.Chip != null)
            place.Chip.ProcessAction();
    }

    public void UnplaceIt(EvolveChip chip) {
        if (chip == null)
            return;

        UnplaceFrom(chip.Place);
    }

    /// <summary>
    /// Detaches the chip from the place, clearing the selection first when that place is selected.
    /// </summary>
    private void UnplaceFrom(EvolveChipPlace place) {
        if (place == null)
            return;
        DeselectChip(place);
        EvolveChip chip = place.Chip;
        if (chip == null)
            return;

        place.Chip = null;
        chip.OnUnplaced();
        // The icon leaves with the chip at once: ValidatePlaces may remove the old place with what hangs under it.
        if (chip.IconContainer != null)
            chip.IconContainer.transform.SetParent(chip.transform, true);
    }

    /// <summary>
    /// Prunes chip-less places with no remaining children, repeating over the same snapshot until a
    /// full pass removes nothing or 100 passes have run. hasChanges stays true only when every
    /// place passed.
    /// </summary>
    public void ValidatePlaces() {
        EvolveChipPlace[] chipPlaces = placesContainer.GetComponentsInChildren<EvolveChipPlace>(true);
        for (int i = 0; i < 100; i++) {
            bool hasChanges = true;
            foreach (EvolveChipPlace chipPlace in chipPlaces) {
                if (chipPlace == null)
                    continue;
                if (!ValidatePlace(chipPlace)) {
                    hasChanges = false;
                }
            }
            if (hasChanges)
                break;
        }
    }

    /// <summary>
    /// A place survives while it holds a chip or any child survives its own recursive check;
    /// otherwise it is removed and false is returned.
    /// </summary>
    private bool ValidatePlace(EvolveChipPlace place) {
        if (place == null)
            return false;
        if (place.Chip != null)
            return true;
        for (int i = 0; i < place.Children.Length; i++) {
            if (place.Children[i] != null) {
                ValidatePlace(place.Children[i]);
                if (place.Children[i] != null)
                    return true;
            }
        }
        RemovePlace(place);
        return false;
    }

    /// <summary>
    /// Empties the place, unlinks it from its parent and from its children, which become parentless
    /// but are not removed, then destroys it.
    /// </summary>
    public void RemovePlace(EvolveChipPlace place) {
        if (place == null)
            return;

        UnplaceFrom(place);

        EvolveChipPlace parentPlace = place.Parent;
        if (parentPlace != null) {
            for (int i = 0; i < parentPlace.Children.Length; i++) {
                if (parentPlace.Children[i] == place) {
                    parentPlace.Children[i] = null;
                    break;
                }
            }
        }

        for (int i = 0; i < place.Children.Length; i++) {
            EvolveChipPlace child = place.Children[i];
            if (child != null) {
                child.Parent = null;
                place.Children[i] = null;
            }
        }

        Toolkit.Destroy(place);
    }

    /// <summary>
    /// Deals one group of chips of a single color and step to spread-out random positions. After
    /// each chip, positions closer than the chip's diagonal times MatchingChipDistance are dropped
    /// from this key's pool. When the pool runs dry the shared availablePositions list is used.
    /// Where builds a new list, so the shared list itself is never shrunk.
    /// </summary>
    private void DealMatchingChips(EvolveChip[] chips, int stepIndex, int order, float z, EvolveChipPlace parentPlace = null) {
        if (chips == null)
            return;
        if (chips.Length <= 0)
            return;

        int kZ = (int)chips[0].color + stepIndex * 100;
        List<Vector2> hPositions;
        if (!availablePositionsByColorAndStep.TryGetValue(kZ, out hPositions))
            hPositions = new List<Vector2>();

        for (int i = 0; i < chips.Length; i++) {
            EvolveChip chip = chips[i];

            // When a group is dealt under a parent place, the parent's own chip is taken out of it
            // first, leaving the parent empty with the group as its children.
            if (chip.Place == parentPlace && parentPlace != null)
                UnplaceIt(chip);

            if (hPositions.Count <= 0)
                hPositions = availablePositions;
            Vector3 pos = (Vector3)ALVAVOService.RandomRange(hPositions);
            pos.z = z;

            // Halves get sides 1, 2 and so on in group order; other modes use 0.
            if (IsMatchingHalves)
                chip.HalfSide = i + 1;
            else
                chip.HalfSide = 0;

            // Chips without a parent are dealt as step targets; children are not.
            DealAloneChip(chip, stepIndex, order, pos, parentPlace == null, parentPlace);
            float minDist = chip.Size.magnitude * MatchingChipDistance;
            hPositions = hPositions.Where(r => (r - (Vector2)chip.Place.Pos).sqrMagnitude >= minDist * minDist).ToList();

            RefreshPlace(chip.Place);
        }

        // Stores the shrunken pool so later deals of the same key avoid these chips.
        availablePositionsByColorAndStep[kZ] = hPositions;
    }

    

    /// <summary>
    /// Moves a chip into a dealt place, gives it step, order, target flag and random rotation, then
    /// picks its final position and, if given, links it into the first free child slot of the
    /// parent.
    /// </summary>
    private void DealAloneChip(EvolveChip chip, int stepIndex, int order, Vector3 pos, bool isTarget = true, EvolveChipPlace parentPlace = null) {
        if (chip == null)
            return;
        if (chip.Place == null)
            PlaceItOnUndealt(chip);

        chip.Place.IsDealt = true;
        chip.Place.transform.SetParent(dealtPlacesContainer.transform);
        chip.Place.StepIndex = stepIndex;
        chip.Place.IsStepTarget = isTarget;
        chip.IsTarget = chip.Place.IsStepTarget;
        chip.Place.Color = chip.color;

        // The rotation is a random angle from -180 to 180 degrees.
        chip.Place.Rotation = ALVAVOService.RandomRange(-180f, 180f);

        chip.Place.Order = order;
        RefreshPlace(chip.Place);
        chip.RefreshOnDealing();

        // Jitter by up to Offset slots on each axis, then squeeze toward the field center so the
        // chip fits. With field width 8, chip width 1 and center 0, x 4 becomes 3.5.
        Vector2 offset = Offset * slotSize;
        pos.x += ALVAVOService.RandomRange(-offset.x, offset.x);
        pos.y += ALVAVOService.RandomRange(-offset.y, offset.y);

        Vector2 newFieldSize = fieldSize - chip.Size;
        pos.x = (pos.x - fieldCenter.x) * (newFieldSize.x / fieldSize.x) + fieldCenter.x;
        pos.y = (pos.y - fieldCenter.y) * (newFieldSize.y / fieldSize.y) + fieldCenter.y;

        // DealtPos remembers the dealt position; CreateChips uses it later to hide coins under
        // chips.
        chip.Place.DealtPos = FitChipPos(chip, pos);
        chip.Place.Pos = chip.Place.DealtPos;

        if (parentPlace != null) {
            for (int i = 0; i < parentPlace.Children.Length; i++)
                if (parentPlace.Children[i] == null) {
                    parentPlace.Children[i] = chip.Place;
                    chip.Place.Parent = parentPlace;
                    break;
                }
        }
    }

    /// <summary>
    /// Clamps a position so the chip's box stays inside the field bounds. When the chip is larger
    /// than the field, the max-side checks run last and decide the result.
    /// </summary>
    Vector3 FitChipPos(EvolveChip chip, Vector3 pos) {
        if (chip == null)
            return pos;

        Vector2 halfChipSize = chip.Size / 2;
        if (pos.x - halfChipSize.x < fieldMin.x)
            pos.x = fieldMin.x + halfChipSize.x;
        if (pos.y - halfChipSize.y < fieldMin.y)
            pos.y = fieldMin.y + halfChipSize.y;
        if (pos.x + halfChipSize.x > fieldMax.x)
            pos.x = fieldMax.x - halfChipSize.x;
        if (pos.y + halfChipSize.y > fieldMax.y)
            pos.y = fieldMax.y - halfChipSize.y;
        return pos;
    }

    /// <summary>
    /// Deals the whole board from the undealt chips. Pair modes deal groups in a shuffled
    /// color/step order. Evolving deals single top-step chips, then repeatedly splits dealt chips
    /// into lower-step groups. Coins are hidden under early groups, and undealt leftovers are
    /// killed. Each group uses one move from the session's move count.
    /// </summary>
    private void CreateChips() {
        PrepareField();

        int count = 0;
        var pChips = new Dictionary<ItemColor, List<EvolveChip>>();
        var coins = new List<EvolveChip>();
        EvolveChipPlace[] places = undealtPlacesContainer.GetComponentsInChildren<EvolveChipPlace>(true);
        foreach (EvolveChipPlace chipPlace in places) {
            if (chipPlace.Chip == null)
                continue;
            // Uncolored and universal chips are never dealt, so they end up killed with the other
            // leftovers.
            if (chipPlace.Chip.color == ItemColor.Uncolored || chipPlace.Chip.color == ItemColor.Universal)
                continue;
            if (chipPlace.Chip.IsCoin) {
                coins.Add(chipPlace.Chip);
            } else {
                // count tracks non-coin chips still available for dealing.
                count++;
                List<EvolveChip> chips;
                if (!pChips.TryGetValue(chipPlace.Chip.color, out chips)) {
                    chips = new List<EvolveChip>();
                    pChips[chipPlace.Chip.color] = chips;
                }

                chips.Add(chipPlace.Chip);
            }
        }

        int movesLimit = SessionInfo.current.GetMovesCount();
        // Orders start four steps up and z four steps out; coin placement measures from this
        // starting order.
        int order = OrderStep * 4;
        int startOrder = order;
        float z = ZStep * 4f;

        ItemColor[] pairColors = null;
        int pairColorsIndex = 0;
        var noHalvesPairs = new List<int>();
        var halvesPairs = new List<int>();
        var dealtPairColors = new List<int>();
        bool isHalvesShuffled = false;
        // pairColors is rebuilt from the remaining colors whenever a color runs out and sets it to
        // null.
        for (int i = 0; i < 1000; i++) {
            if (pairColors == null)
                pairColors = pChips.Keys.ToArray();

            if (movesLimit <= 0)
                break;

            ItemColor color;
            int stepIndex = 0;
            List<EvolveChip> colorChips = null;
            if (IsEvolving) {
                if (count < MatchNumber && pairColorsIndex >= pairColors.Length)
                    break;

                if (pChips.Count <= 0)
                    break;

                // Each color is used once in order, then colors are picked at random. Every pick
                // deals one chip at the color's last step.
                color = pairColorsIndex < pairColors.Length ? pairColors[pairColorsIndex++] : ALVAVOService.RandomRange(pairColors);
                colorChips = pChips[color];

                if (colorChips.Count < MatchNumber) {
                    pChips.Remove(color);
                    pairColors = null;
                    continue;
                }

                // Last step if necessary.

                EvolveChip chip = colorChips[0];

                int stepCount = chip.Color != null ? chip.Color.Steps.Length : 0;
                if (stepCount > 1)
                    stepIndex = stepCount - 1;

            } else {
                if (count < MatchNumber)
                    break;

                if (pChips.Count <= 0)
                    break;

                // Built once: a key of step × 100 + color for every step of each color with at
                // least MatchNumber chips. In halves mode only steps with valid Halves are
                // included.
                if (noHalvesPairs.Count <= 0) {
                    foreach (var pair in pChips) {
                        colorChips = pair.Value;
                        if (colorChips.Count >= MatchNumber) {
                            EvolveChip chip = colorChips[0];
                            for (int j = 0; j < chip.Color.Steps.Length; j++) {
                                if (IsMatchingHalves) {
                                    EvolveChipStep cStep = chip.Color.Steps[j];
                                    if (cStep.Halves == null)
                                        continue;
                                    if (!cStep.Halves.IsValid)
                                        continue;
                                }
                                noHalvesPairs.Add(j * 100 + (int)pair.Key);
                            }
                        }
                    }
                    if (noHalvesPairs.Count <= 0)
                        break;

                }

                int stepAndColorKey = -1;

                // With a ratio of 75, about a quarter of the deals reuse an already dealt key,
                // giving the same color and step again.
                bool needMatchToUndealt = ALVAVOService.RandomRange(0, 100) < PairMatchingUndealtRatio;
                if (!needMatchToUndealt && dealtPairColors.Count > 0)
                    stepAndColorKey = ALVAVOService.RandomRange(dealtPairColors);

                // Fresh keys come from a shuffled copy of all keys, taken from the end. In halves
                // mode the copy is refilled only once, and the next empty copy stops dealing.
                if (stepAndColorKey < 0) {
                    if (halvesPairs.Count <= 0) {
                        if (IsMatchingHalves && isHalvesShuffled)
                            break;

                        isHalvesShuffled = true;

                        foreach (int pair in noHalvesPairs)
                            halvesPairs.Add(pair);

                        Toolkit.ShuffleList(halvesPairs, 3);
                    }

                    if (halvesPairs.Count > 0) {
                        int pairIndex = halvesPairs.Count - 1;
                        stepAndColorKey = halvesPairs[pairIndex];
                        halvesPairs.RemoveAt(pairIndex);
                    }
                }

                if (stepAndColorKey < 0)
                    break;

                color = (ItemColor)(stepAndColorKey % 100);
                stepIndex = stepAndColorKey / 100;
                colorChips = pChips[color];

                // An exhausted color is dropped from the chip table and from all three key lists,
                // then the loop draws again.
                if (colorChips.Count < MatchNumber) {
                    pChips.Remove(color);
                    pairColors = null;

                    for (int j = noHalvesPairs.Count - 1; j >= 0; j--) {
                        ItemColor cColor = (ItemColor)(noHalvesPairs[j] % 100);
                        if (color == cColor)
                            noHalvesPairs.RemoveAt(j);
                    }

                    for (int j = halvesPairs.Count - 1; j >= 0; j--) {
                        ItemColor cColor = (ItemColor)(halvesPairs[j] % 100);
                        if (color == cColor)
                            halvesPairs.RemoveAt(j);
                    }

                    for (int j = dealtPairColors.Count - 1; j >= 0; j--) {
                        ItemColor cColor = (ItemColor)(dealtPairColors[j] % 100);
                        if (color == cColor)
                            dealtPairColors.RemoveAt(j);
                    }
                    
                    continue;
                }

                // Added once per deal, so a key dealt more often is more likely to be reused.
                dealtPairColors.Add(stepAndColorKey);
            }

            EvolveChip[] chipsToDeal = null;
            if (IsEvolving)
                chipsToDeal = new EvolveChip[1];
            else
                chipsToDeal = new EvolveChip[MatchNumber];

            // Chips are taken from the end of the color's list.
            for (int j = 0; j < chipsToDeal.Length; j++) {
                int index = colorChips.Count - 1;
                chipsToDeal[j] = colorChips[index];
                colorChips.RemoveAt(index);
            }

            DealMatchingChips(chipsToDeal, stepIndex, order, z);

            order += OrderStep;
            z += ZStep;

            // Charges the deal against count. With stepIndex 2 and a ratio of 75: 4 × 75 / 100 =
            // 3, rounded up to a multiple of 2 gives 4. With step 0: 0 rounds to 0 and is raised
            // to MatchNumber.
            if (IsEvolving) {
                int matchSteps = 1 << stepIndex;
                int nCount = matchSteps * EvolvingCutRatio / 100;
                nCount = ((nCount + MatchNumber - 1) / MatchNumber) * MatchNumber;
                
                if (nCount < MatchNumber)
                    nCount = MatchNumber;
                count -= nCount;
            } else
                count -= MatchNumber;
            movesLimit--;
        }

        // Evolving second phase: picks a random dealt chip, first among top-step chips and
        // afterwards among any step above 0, and replaces it with a group one step lower hung
        // under its place. Joining that group later rebuilds the parent. The switch away from
        // top-step places happens once and does not switch back.
        if (IsEvolving) {
            List<EvolveChipPlace> chipPlaceCache = new List<EvolveChipPlace>();
            bool tryTopStepPlaces = true;
            for (int i = 0; i < 1000; i++) {
                if (pChips.Count <= 0)
                    break;
                if (movesLimit <= 0)
                    break;

                chipPlaceCache.Clear();
                if (tryTopStepPlaces) {
                    chipPlaceCache = GetPlaces(GetPlacesFilters.Chip | GetPlacesFilters.StepTop, chipPlaceCache);
                    if (chipPlaceCache.Count <= 0)
                        tryTopStepPlaces = false;
                }
                if (!tryTopStepPlaces) {
                    chipPlaceCache = GetPlaces(GetPlacesFilters.Chip | GetPlacesFilters.StepNot0, chipPlaceCache);
                }

                EvolveChipPlace nPlace = ALVAVOService.RandomRange(chipPlaceCache);
                if (nPlace == null)
                    continue;
                if (nPlace.Chip == null)
                    continue;

                List<EvolveChip> pair;
                if (!pChips.TryGetValue(nPlace.Chip.color, out pair))
                    continue;

                if (pair.Count < MatchNumber) {
                    pChips.Remove(nPlace.Chip.color);
                    continue;
                }

                // The split chip itself becomes part of the lower-step group, together with
                // MatchNumber - 1 chips of its color.
                EvolveChip[] chipsToDeal = new EvolveChip[MatchNumber];
                chipsToDeal[0] = nPlace.Chip;
                for (int j = 1; j < MatchNumber; j++) {
                    int index = pair.Count - 1;
                    chipsToDeal[j] = pair[index];
                    pair.RemoveAt(index);
                }

                DealMatchingChips(chipsToDeal, nPlace.StepIndex - 1, order, z, nPlace);

                order += OrderStep;
                z += ZStep;

                movesLimit--;
            }
        }

        // Coins Processing
        List<EvolveChipPlace> chipPlaces = GetPlaces(GetPlacesFilters.Chip);

        // Coins may only go under places in the lower half of the dealt order range. With start
        // 16, step 4 and order reaching 36, the limit is 26, so places ordered 16, 20 and 24
        // qualify.
        int coinsOrderMax = startOrder + (order - startOrder) / 2;

        List<EvolveChipPlace> coinsChipPlaces = new List<EvolveChipPlace>();
        foreach (EvolveChipPlace chipPlace in chipPlaces)
            if (chipPlace.Order < coinsOrderMax)
                coinsChipPlaces.Add(chipPlace);

        foreach (EvolveChip coin in coins) {
            if (coinsChipPlaces.Count <= 0)
                break;

            EvolveChipPlace coinsChipPlace;
            int sIndex = ALVAVOService.RandomRange(coinsChipPlaces.Count);

            coinsChipPlace = coinsChipPlaces[sIndex];

            coinsChipPlaces.RemoveAt(sIndex);

            // Each coin takes a random step and sits half an order step below and half a z step
            // behind its chosen chip, which is then no longer offered to other coins. Coins are
            // not targets.
            DealAloneChip(coin, ALVAVOService.RandomRange(coin.Color.Steps.Length), coinsChipPlace.Order - OrderStep / 2, coinsChipPlace.DealtPos + new Vector3(0f, 0f, -ZStep / 2f), false);
        }

        
        chipPlaces = GetPlaces(GetPlacesFilters.Chip);
		foreach (EvolveChipPlace chipPlace in chipPlaces)
			if (chipPlace.Chip != null)
				chipPlace.Chip.SetLoaded();

		// Chips left undealt are marked loaded and killed.
		EvolveChipPlace[] undealtPlaces = undealtPlacesContainer.GetComponentsInChildren<EvolveChipPlace>(true);
		foreach (EvolveChipPlace undealtPlace in undealtPlaces) {
			EvolveChip chip = undealtPlace.Chip;
			if (chip == null)
				continue;
			chip.SetLoaded();
			chip.Kill();
		}
    }

    /// <summary>
    /// Returns dealt places that pass every requested flag, so flags combine as AND and All adds no
    /// condition. A list passed in is appended to without being cleared.
    /// </summary>
    public List<EvolveChipPlace> GetPlaces(GetPlacesFilters filters, List<EvolveChipPlace> places = null) {
        if (places == null)
            places = new List<EvolveChipPlace>();
        EvolveChipPlace[] chipPlaces = dealtPlacesContainer.GetComponentsInChildren<EvolveChipPlace>(true);
        foreach (EvolveChipPlace chipPlace in chipPlaces) {
            // OnPlace drops chips in any action other than OnPlace or Selected, but keeps empty
            // places.
            if (filters.HasFlag(GetPlacesFilters.OnPlace))
                if (chipPlace.Chip != null && chipPlace.Chip.Action != EvolveChip.Actions.OnPlace && chipPlace.Chip.Action != EvolveChip.Actions.Selected)
                    continue;

            if (filters.HasFlag(GetPlacesFilters.Chip))
                if (chipPlace.Chip == null)
                    continue;
            if (filters.HasFlag(GetPlacesFilters.NoChip))
                if (chipPlace.Chip != null)
                    continue;

            if (filters.HasFlag(GetPlacesFilters.StepNot0))
                if (chipPlace.StepIndex <= 0)
                    continue;

            // StepTop drops chips below their color's last step; empty places still pass.
            if (filters.HasFlag(GetPlacesFilters.StepTop))
                if (chipPlace.Chip != null && chipPlace.StepIndex < chipPlace.Chip.Color.Steps.Length - 1)
                    continue;

            // Coin requires a chip that is a coin.
            if (filters.HasFlag(GetPlacesFilters.Coin))
                if (chipPlace.Chip == null)
                    continue;
            if (filters.HasFlag(GetPlacesFilters.Coin))
                if (!chipPlace.Chip.IsCoin)
                    continue;

            places.Add(chipPlace);
        }
        return places;
    }

    [Flags]
    public enum GetPlacesFilters {
        /// <summary>
        /// Bit values for GetPlaces; All is zero and so matches every place.
        /// </summary>
        All = 0,
        NoChip = 1,
        Chip = 2,
        StepNot0 = 4,
        StepTop = 8,
        Coin = 16,
        OnPlace = 32
    }

    void ReorderPlaces() {
    }

    /// <summary>
    /// Returns the dealt place with the highest order, keeping the first one on ties, or null when
    /// there is none.
    /// </summary>
    EvolveChipPlace GetTopPlace() {
        EvolveChipPlace[] chipPlaces = dealtPlacesContainer.GetComponentsInChildren<EvolveChipPlace>(true);
        EvolveChipPlace topPlace = null;
        int order = -1;
        foreach (EvolveChipPlace chipPlace in chipPlaces) {
            if (chipPlace.Order > order) {
                topPlace = chipPlace;
                order = chipPlace.Order;
            }
        }
        return topPlace;
    }

	/// <summary>
	/// Puts the place one OrderStep above the current top place and one ZStep further along z. The
	/// top place itself is raised again. The transform only follows when the place is next
	/// refreshed.
	/// </summary>
	public void MovePlaceToTop(EvolveChipPlace place) {
		if (place == null)
			return;

		EvolveChipPlace topPlace = GetTopPlace();
		if (topPlace == null) {
            return;
		}

		place.Order = topPlace.Order + OrderStep;
		place.Pos.z = topPlace.Pos.z + ZStep;
    }

    bool IsActiveSlot(int x, int y) {
        return IsActiveSlot(new int2(x, y));
    }

    /// <summary>
    /// True for an existing slot holding a chip and lying inside the border.
    /// </summary>
    bool IsActiveSlot(int2 pos) {
        Slot slot = Slot.HasSlot(pos);
        if (slot == null)
            return false;
        if (slot.chip == null)
            return false;
        if (SlotBorder > 0) {
            LevelDesign design = SessionInfo.current.design;
            if (pos.x < SlotBorder || pos.y < SlotBorder || pos.x >= design.width - SlotBorder || pos.y >= design.height - SlotBorder)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Merges a joined group into one host chip and returns it. The host is a chip whose place has
    /// a parent, preferring a parent that has at most one child left, and it moves into that
    /// parent. Without a parent, the host is the chip at chipIndexToKeepPos, or the first chip. In
    /// evolving mode it moves into an empty dealt place of its color one step higher. The other
    /// chips leave their places and empty places are pruned.
    /// </summary>
    public EvolveChip EvolveMatchingChips(EvolveChip[] chips, int chipIndexToKeepPos = -1) {
        if (chips == null)
            return null;
        if (chips.Length <= 0)
            return null;

        EvolveChip resChip = null;
        EvolveChipPlace resPlace = null;

        foreach (EvolveChip chip in chips) {
            if (chip.Place == null)
                continue;
            if (chip.Place.Parent == null)
                continue;

            int childrenCount = 0;
            for (int i = 0; i < chip.Place.Parent.Children.Length; i++) {
                if (chip.Place.Parent.Children[i] != null)
                    childrenCount++;
            }

            resChip = chip;
            resPlace = chip.Place.Parent;

            // The last child of a parent wins at once; otherwise the scan continues and keeps the
            // last chip it found with a parent.
            if (childrenCount <= 1)
                break;
        }

        if (resChip == null || resPlace == null) {
            resChip = chipIndexToKeepPos >= 0 && chipIndexToKeepPos < chips.Length ? chips[chipIndexToKeepPos] : chips[0];

            if (IsEvolving) {
                EvolveChipPlace[] cPlaces = dealtPlacesContainer.GetComponentsInChildren<EvolveChipPlace>(true);
                foreach (EvolveChipPlace cPlace in cPlaces) {
                    if (cPlace.Chip != null)
                        continue;
                    if (cPlace.StepIndex < 0 || cPlace.Color == ItemColor.Unknown)
                        continue;
                    if (cPlace.Color != resChip.color)
                        continue;
                    if (cPlace.StepIndex != resChip.Place.StepIndex + 1)
                        continue;

                    resPlace = cPlace;
                    break;
                }

                // The found place loses its child links so it no longer waits for other groups.
                if (resPlace != null) {
                    for (int i = 0; i < resPlace.Children.Length; i++) {
                        if (resPlace.Children[i] != null) {
                            resPlace.Children[i].Parent = null;
                            resPlace.Children[i] = null;
                        }
                    }
                }
            }

        }

        Vector3 pos = Vector3.zero;
        int order = -1;
        // Position and order of the kept chip are captured before any moves, so the host place can
        // take over where that chip lay.
        if (chipIndexToKeepPos >= 0 && chipIndexToKeepPos < chips.Length) {
            pos = chips[chipIndexToKeepPos].Place.Pos;
            order = chips[chipIndexToKeepPos].Place.Order;
        }

        // When no place was found, MoveChipToOtherPlace returns at once and the host stays where
        // it is.
        if (resChip != null)
            MoveChipToOtherPlace(resChip, resPlace);
        
        if (resPlace != null && order >= 0) {
            RefreshPlace(resPlace);
            resPlace.Pos = FitChipPos(resPlace.Chip, pos);
            resPlace.Order = order;
        }

        RefreshPlace(resPlace);
        if (resChip != null)
            RefreshPlace(resChip.Place);

        // Non-host chips are removed from their places; ValidatePlaces then deletes those places
        // and parents that have run out of children. For example, two step-1 children of a step-2
        // parent leave only the parent, now holding the host.
        foreach (EvolveChip chip in chips) {
            if (chip != resChip)
                UnplaceIt(chip);
        }

        ValidatePlaces();
        return resChip;
    }
    
	/// <summary>
	/// Replays the collecting effect at the chip's place, using the mini effect for mini steps when
	/// one is set. It is scaled by the place's world scale times CollectPxScale.
	/// </summary>
	public void MakeCollectingEffect(EvolveChip chip) {
		if (chip == null)
			return;

        bool isMini = false;
        if (chip.Step != null)
            isMini = chip.Step.IsMini;

        ParticleSystem pSystem = CollectingPx;
        if (isMini && CollectingMiniPx != null)
            pSystem = CollectingMiniPx;
        if (pSystem == null)
            return;

        pSystem.Stop();

		Vector3 pos = chip.Place.transform.position;
		pos.z += CollectPxOffsetZ;
        pSystem.transform.position = pos;
        pSystem.transform.localScale = chip.Place.transform.lossyScale * CollectPxScale;
        pSystem.Play();
	}

    /// <summary>
    /// Finds the nearest place whose chip is a non-coin of the same color and step and touches the
    /// given chip. Overlap first lists candidate polygon colliders, then 2n+1 probe points confirm
    /// which candidates are really under the chip. For a 6-point polygon these are the center, 6
    /// vertices and 6 vertex-center midpoints, 13 probes in all.
    /// </summary>
    public EvolveChipPlace FindTouchingChip(EvolveChipPlace checkPlace) {
        if (checkPlace == null)
            return null;
        if (checkPlace.Chip == null)
            return null;
        if (checkPlace.Chip.IsCoin)
            return null;

        var checkCollider = checkPlace.Chip.Collider;
        if (checkCollider == null)
            return null;

        int hitCount = Physics2D.OverlapCollider(checkCollider, hitFilter, hitColliders);
        if (hitCount <= 0)
            return null;

        var hitPlaces = new List<EvolveChipPlace>();
        for (int i = 0; i < hitCount; i++) {
            if (hitColliders[i] == null || !(hitColliders[i] is PolygonCollider2D))
                continue;
            PolygonCollider2D hitCollider = (PolygonCollider2D)hitColliders[i];
            EvolveChipPlace hitPlace = EvolveChip.GetChipPlaceFromColliderT(hitCollider.transform);
            if (hitPlace == null)
                continue;
            if (hitPlace.Chip == null)
                continue;
            if (hitPlace.Chip.color != checkPlace.Chip.color)
                continue;
            if (hitPlace.StepIndex != checkPlace.StepIndex)
                continue;
            if (hitPlace.Chip.IsCoin)
                continue;

            hitPlaces.Add(hitPlace);
        }

        EvolveChipPlace nearestPlace = null;
        float minSqrDist = -1f;

        Vector3 center = checkCollider.transform.position;
        // Probes accept only colliders at z at least half a step behind the checked chip, which is
        // normally raised to the top, so its own collider is passed over. The mask -5 leaves out
        // layer 2, Unity's Ignore Raycast layer.
        float centerZ = center.z - ZStep / 2f;

        for (int i = -1; i < checkCollider.points.Length * 2; i++) {
            if (i < 0)
                hit = Physics2D.Raycast(center, Vector2.zero, float.PositiveInfinity, -5, centerZ);
            else {
                Vector3 point = checkCollider.transform.TransformPoint(checkCollider.points[i % checkCollider.points.Length]);
                if (i >= checkCollider.points.Length)
                    point = (point + center) / 2f;
                hit = Physics2D.Raycast(point, Vector2.zero, float.PositiveInfinity, -5, centerZ);
            }

            if (!hit.transform)
                continue;

            EvolveChipPlace chipPlace = EvolveChip.GetChipPlaceFromColliderT(hit.transform);
            if (!hitPlaces.Contains(chipPlace))
                continue;

            // Among confirmed candidates, the one with the smallest distance between place
            // positions wins.
            float sqrDist = (checkPlace.Pos - chipPlace.Pos).sqrMagnitude;
            if (nearestPlace == null) {
                nearestPlace = chipPlace;
                minSqrDist = sqrDist;
            } else if (sqrDist < minSqrDist) {
                nearestPlace = chipPlace;
                minSqrDist = sqrDist;
            }
        }

        return nearestPlace;
    }

    // HINTS

    IEnumerator ShowHint() {
        // Waits HintDelay seconds and gives up as soon as the mode leaves Wait. It also gives up
        // when an interactive slot is set, hints are off or a hint is already showing. Otherwise
        // it highlights the top matching group as an auto-hiding hint.
        float showTime = Time.time + HintDelay;
        while (showTime > Time.time) {
            if (GetMode() != PlayingMode.Wait)
                yield break;
            yield return 0;
        }
        if (Slot.interactive != null || !SessionInfo.current.settings.showHints || isHighlighting)
            yield break;

        List<EvolveChip> chips = FindMatchingChips(true, false);
        if (chips.Count > 0) {
            ShowHighlightOnChips(chips, true);
        }
    }

    // SETUP

    internal override IEnumerator SessionModes(PlayingMode playingMode) {

        // Each entry into the Wait mode starts a new hint countdown when HintDelay is positive.
        switch (playingMode) {
            case PlayingMode.Wait: {
                if (HintDelay > 0)
                    StartCoroutine(ShowHint());
                yield return 0;
                break;
            }
        }
    }

    /// <summary>
    /// Control state is reset and the containers are built here, before OnFieldIsCreated deals
    /// chips into them.
    /// </summary>
    public override void OnFieldIsPrepared() {
        base.OnFieldIsPrepared();
        LoadControl();
        LoadPlaces();
    }

    public override void OnFieldIsCreated() {
        base.OnFieldIsCreated();
        // Boosters are switched off before the chips are dealt.
        SessionInfo.current.settings.sBoostersEnable = false;
        CreateChips();
    }

    public override void OnFieldIsShuffled() {
        base.OnFieldIsShuffled();

    }

    /// <summary>
    /// For the listed generation types each slot gets one random color from those offered; other
    /// types return null.
    /// </summary>
    public override ItemColor[] ColorGeneration(ItemColor[] colors, Dictionary<Side, ItemColor> nears, LevelRule.GenerationType type) {
        switch (type) {
            case GenerationType.AllUnkonwn:
            case GenerationType.EvenSlots:
            case GenerationType.OddSlots:
            case GenerationType.EvenFinal:
                return new ItemColor[] { colors.GetRandom() };
            default:
                return null;
        }
    }

    /// <summary>
    /// A press that begins over UI is ignored, but a later release still reaches EndControlAt.
    /// Otherwise a zero-length raycast under the point picks the pressed place.
    /// </summary>
    internal override void Control(bool isBegan, bool isPress, bool IsOverUI, Vector2 point) {
        if (isBegan) {
            if (IsOverUI)
                return;

            EvolveChipPlace place = null;

            hit = Physics2D.Raycast(point, Vector2.zero);
            if (hit.transform) {
                place = EvolveChip.GetChipPlaceFromColliderT(hit.transform);
            }

            BeginControlAt(place, point);
        } else if (isPress) {
            DragControlTo(point);
        } else {
            EndControlAt(point);
        }
    }

    internal override bool IsThereAnyMoves() {
        // Always reports that moves remain.
        return true;
    }

    internal override bool IsThereAnySolutions() {
        // Always reports no solutions.
        return false;
    }

    [HideInPropertyEditor]
    public bool CheckFilter(string filter) {
        switch (filter) {
            case "NoBoosters":
                return true;
            case "EvolveMenu":
				return true;
			case "EvolveMenu.EvolvingSweet":
				return IsEvolving;
			case "EvolveMenu.HalvesMaching":
                return IsMatchingHalves;
			case "EvolveMenu.PairMatching":
				return !IsEvolving && !IsMatchingHalves;
		}
        return false;
    }

    public override void OnKill() {

        // The hint is cleared before the base class finishes the kill.
        KillHighlight();

        base.OnKill();
    }

    /// <summary>
    /// Names of the sounds this rule plays, matching the names passed to sound.Play.
    /// </summary>
    public IEnumerator GetSoundNames() {
        yield return "Select";
        yield return "Unselect";
        yield return "Match";
        yield return "LastMatch";
        yield return "Coin";
    }

    // Update

    public override void Update() {

        base.Update();

        // The combo timer and the hint animation both advance once per frame.
        UpdateScore();
        UpdateHighlight();
    }

}
