// Stand-in for the match-three kit's SessionAssistant: starts, plays and ends a level session.
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the session: builds it, shows the "Field" page, hands the mouse to the rule in Wait, runs
/// Matching and Gravity, spends a move per player action (MatchThreeSwapRule.matchDate), shuffles
/// when no move is left, and ends it with a win (every goal complete) or a loss (no moves left, the
/// "YouLose" page). Calls the ALVAVOService benefit hooks when a service exists.
/// </summary>
public class SessionAssistant : MonoBehaviourAssistant<SessionAssistant> {
    /// <summary>Speed factor of the session's own animations (and of the UI autoplayer).</summary>
    public float timeScale = 1f;

    bool touching;

    /// <summary>Loads the design and starts a new session of it.</summary>
    public void StartSession(LevelDesign design) {
        StartSession(new SessionInfo(design.Load()));
    }

    /// <summary>Starts the session (a new one, or one read back by SessionInfo.Load).</summary>
    public void StartSession(SessionInfo session) {
        StopAllCoroutines();
        if (SessionInfo.current != null && SessionInfo.current != session)
            End(SessionInfo.current);
        FieldAssistant.main.ClearField();
        touching = false;

        SessionInfo.current = session;
        LevelDesign.selected = session.design;
        LevelDesign design = session.design;
        session.rule = Content.Emit(design.type);
        if (!session.rule) throw new System.InvalidOperationException("Level " + design.number + ": no rule prefab " + design.ruleName);
        FieldAssistant.main.MakeFolder();
        session.rule.transform.SetParent(FieldAssistant.main.sceneFolder, false);

        bool resumed = session.goals != null;
        if (!resumed) {
            session.goals = design.goals.Select(info => info.StartGoal(session)).ToList();
        }
        if (Service()) ALVAVOService.Instance.OnBenefitNoteAboutLevelStarted(session);
        if (!resumed) session.movesCount = design.movesCount;

        FieldAssistant.main.CreateField(session);
        ILevelExtension.EmitForSession(session);
        session.isPlaying = true;
        if (UIAssistant.main) UIAssistant.main.ShowPage("Field");
        StartCoroutine(Playing(session));
    }

    /// <summary>Ends the running session early.</summary>
    public void Quit() {
        StopAllCoroutines();
        if (SessionInfo.current != null) End(SessionInfo.current);
        FieldAssistant.main.ClearField();
    }

    /// <summary>Ends the running session early and shows the page.</summary>
    public void QuitTo(string page) {
        Quit();
        UIAssistant.main.ShowPage(page);
    }

    static bool Service() {
        return ALVAVOService.main;
    }

    void Update() {
        SessionInfo session = SessionInfo.current;
        if (session == null || !session.isPlaying || !session.rule) {
            touching = false;
            return;
        }
        bool down = Input.GetMouseButtonDown(0);
        bool press = Input.GetMouseButton(0);
        if (!touching && !(down && session.rule.GetMode() == PlayingMode.Wait)) return;
        // A touch while a speech bubble waits for its tap reaches the bubble's click handler, not the rule.
        if (!touching && ActionSay.IsWaiting) return;
        Camera camera = GameCamera.camera;
        if (!camera) return;
        Vector2 point = camera.ScreenToWorldPoint(Input.mousePosition);
        if (down && !touching) {
            if (Slot.interactive != null) {
                Slot slot = TouchedSlot(point);
                if (!slot || !Slot.interactive.Contains(slot.position)) return;
            }
            touching = true;
        }
        // The stand-in has no UI ray casts: no other touch is over the UI.
        if (press) {
            if (session.rule.GetMode() == PlayingMode.Wait) session.rule.Control(down, true, false, point);
        } else {
            touching = false;
            session.rule.Control(false, false, false, point);
        }
    }

    /// <summary>The slot of the content whose collider is under the point (a pair piece lies free of its slot), else the slot whose square holds it.</summary>
    static Slot TouchedSlot(Vector2 point) {
        RaycastHit2D hit = Physics2D.Raycast(point, Vector2.zero);
        EvolveChipPlace place = hit ? EvolveChip.GetChipPlaceFromColliderT(hit.transform) : null;
        ISlotContent content = place ? place.Chip : hit ? hit.transform.GetComponentInParent<ISlotContent>() : null;
        return content && content.slot ? content.slot : FieldAssistant.main.SlotAt(point);
    }

    IEnumerator Playing(SessionInfo session) {
        LevelRule rule = session.rule;
        MatchThreeSwapRule swapRule = rule as MatchThreeSwapRule;
        int matchDate = swapRule ? swapRule.matchDate : 0;
        session.Save();
        rule.SetMode(PlayingMode.Gravity);
        while (session.isPlaying && rule) {
            if (swapRule && swapRule.matchDate != matchDate) {
                for (; matchDate < swapRule.matchDate; matchDate++) session.SpendMove();
                if (rule.GetMode() == PlayingMode.Wait) rule.SetMode(PlayingMode.Gravity);
            }
            switch (rule.GetMode()) {
                case PlayingMode.Wait:
                    if (FieldAssistant.main.NeedsGravity()) rule.SetMode(PlayingMode.Gravity);
                    else yield return 0;
                    break;
                case PlayingMode.Matching:
                    yield return rule.DestroySolutions();
                    rule.SetMode(PlayingMode.Gravity);
                    break;
                case PlayingMode.Gravity:
                    yield return FieldAssistant.main.Gravity();
                    if (rule.GetMode() != PlayingMode.Gravity) break;
                    if (rule.IsThereAnySolutions()) {
                        rule.SetMode(PlayingMode.Matching);
                        break;
                    }
                    if (session.AreGoalsComplete()) {
                        yield return Win(session);
                        yield break;
                    }
                    if (session.GetMovesCount() <= 0) {
                        Finish(session, false);
                        yield break;
                    }
                    if (!rule.IsThereAnyMoves()) yield return FieldAssistant.main.Shuffle();
                    rule.SetMode(PlayingMode.Wait);
                    session.Save();
                    break;
            }
        }
    }

    IEnumerator Win(SessionInfo session) {
        if (Service()) ALVAVOService.Instance.OnBenefitNoteAboutAtTargetReached(session);
        CompleteBonus bonus = CompleteBonus.Create(session.design.bonus);
        if (bonus != null) {
            yield return bonus.Logic();
            while (!bonus.IsComplete()) yield return 0;
        }
        Finish(session, true);
    }

    /// <summary>Ends the session with its result: the win updates and saves the profile; a loss shows the "YouLose" page.</summary>
    void Finish(SessionInfo session, bool win) {
        session.isWin = win;
        session.isPlaying = false;
        session.IsFinished = true;
        if (win) {
            CurrentUser user = CurrentUser.main;
            user.UpdateLevelStatistic(session.level, s => s.bestScore = Mathf.Max(s.bestScore, session.score));
            UserUtils.WriteProfileOnDevice(user);
            if (Service()) ALVAVOService.Instance.OnBenefitNoteAboutAtYouWin(session);
        } else if (Service()) ALVAVOService.Instance.OnBenefitNoteAboutAtYouLose(session);
        if (Service()) ALVAVOService.Instance.OnBenefitNoteAboutLevelFinished(session);
        SessionInfo.DeleteSaved();
        if (!win && UIAssistant.main) UIAssistant.main.ShowPage("YouLose");
    }

    /// <summary>Ends a session without a result (quit, or replaced by another).</summary>
    void End(SessionInfo session) {
        if (!session.IsFinished) {
            session.isPlaying = false;
            session.IsFinished = true;
            if (Service()) ALVAVOService.Instance.OnBenefitNoteAboutLevelFinished(session);
            SessionInfo.DeleteSaved();
        }
    }
}
