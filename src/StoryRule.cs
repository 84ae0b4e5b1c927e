/*
 * Level rule for story levels. When the field is created it records the level as played, saves the
 * profile and switches boosters off. Otherwise it gives fixed answers about moves and solutions
 * and a single random color for most generation requests.
 */
using UnityEngine;
using Yurowm.GameCore;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Applied while a story level is running. CheckFilter accepts only the exact, case-sensitive tag
/// "Story".
/// </summary>
[GloballyAccessable]
public class StoryRule : LevelRule, ILevelRuleFiltering, ISounded { 
    public GameObject ContentBG;

    internal override IEnumerator SessionModes(PlayingMode playingMode) {
        switch (playingMode) {
            case PlayingMode.Wait:
                yield return 0;
                break;
        }
    }

    public override void OnFieldIsPrepared() {
        base.OnFieldIsPrepared();
    }

    public override void OnFieldIsCreated() {
        base.OnFieldIsCreated();
        // Marks the map dialog as played and sets the best score to 1; the profile is written
        // afterwards, so the saved copy includes this change.
        CurrentUser.main.UpdateLevelStatistic(SessionInfo.current.level, s => {
            s.mapDialogIsPlayed = true;
            s.bestScore = 1;
        });

        UserUtils.WriteProfileOnDevice(CurrentUser.main);

        SessionInfo.current.settings.sBoostersEnable = false;
    }

    public override void OnFieldIsShuffled() {
        base.OnFieldIsShuffled();
    }

    public override ItemColor[] ColorGeneration(ItemColor[] colors, Dictionary<Side, ItemColor> nears, GenerationType type) {
        switch (type) {
            case GenerationType.AllUnkonwn:
            case GenerationType.EvenSlots:
            case GenerationType.OddSlots:
            case GenerationType.EvenFinal:
                // Each of the four listed types gets one random color from the given set; every
                // other type gets null.
                return new[] { colors.GetRandom() };
        }
        return null;
    }

    internal override void Control(bool isBegan, bool isPress, bool IsOverUI, Vector2 point) {
        if (isBegan && IsOverUI) return;
    }

    /// <summary>
    /// Fixed answers: moves are always reported as available and solutions never.
    /// </summary>
    internal override bool IsThereAnyMoves() {
        return true;
    }

    internal override bool IsThereAnySolutions() {
        return false;
    }

    public bool CheckFilter(string filter) {
        if (filter == "Story")
            return true;
        return false;
    }

    public override void OnKill() {
        base.OnKill();
    }

    public IEnumerator GetSoundNames() {
        yield return "Select";
    }

    public void Update() {
    }
}
