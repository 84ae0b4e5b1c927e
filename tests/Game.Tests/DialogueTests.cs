using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Dialogues (issue 8) through the example's game scene and its typed commands: the swap tutorial
    /// (level 12), the speech bubble, the pair tutorial (level 13), the story level (14) and its fader.
    /// </summary>
    public class DialogueTests : GameTest
    {
        /// <summary>Level 12's field (top row first): the tutorial's swap (2 1, 2 0) lines up three reds in row 0
        /// and nothing else; `drag 6 4 6 5` lines up three yellows in row 5, before and after it.</summary>
        static readonly string[] Tutorial =
        {
            "BYPRGBY",
            "RGBRYYG",
            "YPRGBYY",
            "GBYPRGB",
            "PRGBYPR",
            "BYRRGBY",
            "RRBYPRG",
        };

        static SpeechBubble Bubble
        {
            get { return UnityEngine.Object.FindObjectOfType<SpeechBubble>(); }
        }

        static string Line()
        {
            return Bubble != null ? Bubble.labelTMP.text : null;
        }

        /// <summary>Waits for the line, lets all its letters show, then taps it away.</summary>
        static void Read(string text)
        {
            Until(() => Line() == text && DialogueScene.ShownText(Bubble) == text);
            Run("press Bubble");
            Until(() => Line() != text);
        }

        // Job 1: the tutorial limits touches, points, waits for the move, adds bombs, turns its shader
        // on and off, sets, clears and jumps to its skip label, plays the background's clip, then play goes on.
        [Fact]
        public void SwapTutorialLeadsThroughItsMoveAndThenPlayGoesOn()
        {
            Start("game");
            Run("level 12");
            Paint(Tutorial);
            var dialogue = UnityEngine.Object.FindObjectOfType<ALVAVODialogue>();
            Assert.True(Dialogue.IsShowing && dialogue.Shader.activeSelf && dialogue.SkipButton.gameObject.activeSelf);
            var background = ((GroupedFieldArea) FieldArea.main).FieldBGContainer.GetComponentInChildren<StoryAnimator>();
            Assert.True(background.Animator.IsPlaying("Storm"));
            Assert.Empty(Slot.interactive);
            Run("drag 2 1 2 0");
            Assert.Equal(20, Session.GetMovesCount());

            Read("Welcome to my swamp!");
            Assert.False(dialogue.SkipButton.gameObject.activeSelf);
            Until(() => Line() == "Swap these two.");
            Assert.Equal(new[] { new int2(2, 1), new int2(2, 0) }, Slot.interactive);
            Vector3 a = Slot.HasSlot(new int2(2, 1)).transform.position, b = Slot.HasSlot(new int2(2, 0)).transform.position;
            Assert.Equal((a + b) / 2f, UnityEngine.Object.FindObjectOfType<SlotHighlight>().transform.position);
            var hand = UnityEngine.Object.FindObjectOfType<DialogueHelper>();
            var path = new List<float>();
            for (int i = 0; i < 40; i++, Host.Frame())
            {
                Assert.Equal(0f, Vector3.Distance(a, hand.transform.position) + Vector3.Distance(hand.transform.position, b) - Vector3.Distance(a, b), 3);
                path.Add(hand.transform.position.y);
            }
            Assert.True(path.Max() - path.Min() > 0.9f); // from one slot to the other and back

            Run("drag 2 1 2 0"); // the bubble takes the touch
            Assert.Equal(20, Session.GetMovesCount());
            Read("Swap these two.");
            Assert.False(dialogue.Shader.activeSelf); // paused for the move
            Run("drag 6 4 6 5");
            Assert.Equal(20, Session.GetMovesCount());
            Run("drag 2 1 2 0");
            Assert.Equal(19, Session.GetMovesCount());
            Assert.True(hand == null);
            Until(() => Line() == "Bombs!");
            Assert.True(dialogue.Shader.activeSelf);
            Assert.Null(Slot.interactive);
            Assert.All(new[] { new int2(0, 6), new int2(6, 6) }, p => Assert.IsType<ClickableGreySimpleBomb>(Slot.HasSlot(p).chip));
            var lines = new List<string>();
            Until(() => { lines.Add(Line()); return !Dialogue.IsShowing; });
            Assert.DoesNotContain("Nobody hears this.", lines); // jumped to its label
            Run("drag 6 4 6 5");
            Assert.Equal(18, Session.GetMovesCount());
        }

        // Job 2: the line appears letter by letter; a tap shows the rest sooner, the next tap closes
        // it; the next line, left alone, closes after its timeout (5 s at least once all letters show).
        [Fact]
        public void SpeechBubbleTypesItsLineATapHurriesItTheNextClosesItElseItTimesOut()
        {
            Start("game");
            Run("level 12");
            const string text = "Welcome to my swamp!";
            Until(() => Line() == text && DialogueScene.ShownText(Bubble).Length > 0);
            var shown = new List<int>();
            for (int i = 0; i < 6; i++, Host.Frame())
                shown.Add(DialogueScene.ShownText(Bubble).Length);
            Assert.Equal(shown.OrderBy(n => n), shown);
            Assert.True(shown.Distinct().Count() >= 4 && shown.Last() < 12);
            Assert.StartsWith(DialogueScene.ShownText(Bubble), text);

            var bubble = Bubble;
            Run("press Bubble");
            Until(() => DialogueScene.ShownText(bubble) == text, 0.3f); // at 20 letters a second the rest takes 0.4 s
            Host.Wait(1f);
            Assert.False(bubble.clicked);
            Run("press Bubble");
            Assert.True(bubble.clicked);
            Until(() => bubble == null, 0.5f);

            Until(() => Line() == "Swap these two." && DialogueScene.ShownText(Bubble) == "Swap these two.");
            float shownAt = Time.time;
            bubble = Bubble;
            Until(() => bubble.clicked, 6f);
            Assert.InRange(Time.time - shownAt, 5f, 5.5f);
        }

        // Job 3: the top pair is highlighted and is all that can be touched until it is joined.
        [Fact]
        public void PairTutorialLetsOnlyTheHighlightedTopPairBeTouchedUntilItIsJoined()
        {
            Start("game");
            Run("level 13");
            Read("Join the pair on top.");
            Host.Wait(0.5f);
            var rule = (MatchPairEvolveRule) Session.rule;
            var pair = rule.FindMatchingSlots(true, true);
            Assert.Equal(2, pair.Count);
            Assert.Equal(pair, Slot.interactive);
            Assert.Equal(pair, rule.highlightingChipPlaces.Select(p => p.Chip.slot.position));
            Assert.False(UnityEngine.Object.FindObjectOfType<EvolveSlotHighlight>().hidden);
            var other = PairScene.Pieces().First(p => !pair.Contains(p.Chip.slot.position) && PairScene.VisiblePoint(p) != null);
            Run("piece " + At(other));
            Assert.False(rule.IsSelected());

            int targets = rule.GetTargetCounter();
            foreach (var slot in pair)
                Run("piece " + slot.x + " " + slot.y);
            Read("Now find the others.");
            Assert.NotEqual(targets, rule.GetTargetCounter());
            Assert.Null(Slot.interactive);
            Until(() => !rule.isHighlighting);
            Run("piece " + At(other));
            Assert.True(rule.IsSelected(other));
        }

        // Job 4: the story level ignores touches, runs its dialogue over its own animated background,
        // shows the story bar once the dialogue is over, and is saved as played with best score 1.
        [Fact]
        public void StoryLevelRunsItsDialogueShowsItsBarIgnoresTouchesAndIsSavedAsPlayed()
        {
            Start("game");
            Run("level 14");
            var background = ((GroupedFieldArea) FieldArea.main).FieldBGContainer.GetComponentInChildren<StoryAnimator>();
            Assert.StartsWith("StoryBackground", background.name);
            Assert.True(background.Animator.IsPlaying("Dawn"));
            var bar = GroupedFieldRoot.current.TopBarStory;
            Read("Long ago the swamp was quiet.");
            Assert.False(bar.activeInHierarchy);
            Read("Then the pumpkins came.");
            Until(() => bar.activeInHierarchy);
            Assert.False(Dialogue.IsShowing);

            string board = KitScene.Board();
            Run("tap 2 2");
            Run("drag 2 2 3 2");
            Assert.Equal(board, KitScene.Board());
            Assert.Equal(1, Session.GetMovesCount());
            Assert.True(Session.isPlaying); // a story is left, not won
            Run("press StoryExit");
            Assert.Equal("FirstPage", UIAssistant.main.GetCurrentPage().name);

            Run("restart");
            var statistic = CurrentUser.main.GetLevelStatistic(14);
            Assert.True(statistic.mapDialogIsPlayed);
            Assert.Equal(1, statistic.bestScore);
        }

        // Job 5: the first page's Story button fades the layer in, starts the level, waits until it
        // plays, fades the layer out and removes the fader.
        [Fact]
        public void StoryFaderFadesInStartsTheLevelAndFadesOut()
        {
            Start("game");
            var fader = UnityEngine.Object.FindObjectOfType<StoryFader>();
            var layer = fader.FaderLayer;
            Run("press Story");
            Host.Wait(0.9f); // the page shows for a second first
            Assert.False(layer.gameObject.activeSelf);
            Host.Wait(0.6f);
            Assert.InRange(layer.color.a, 0.15f, 0.25f); // halfway to 0.4
            Assert.Null(Session);
            Until(() => Session != null, 1f);
            Assert.InRange(layer.color.a, 0.38f, 0.4f);
            Assert.Equal(14, Session.level);
            Assert.True(Session.isPlaying && !fader.IsFaderOn);
            Host.Wait(0.25f);
            Assert.InRange(layer.color.a, 0.15f, 0.25f); // halfway out
            Until(() => fader == null, 0.5f);
            Assert.Equal("Field", UIAssistant.main.GetCurrentPage().name);
        }

        // Pressing the skip button jumps to its label: the steps between run skipped (no move is
        // waited for, the lines are not said, the bombs are still placed) and the dialogue ends; it
        // does not show again on the level.
        [Fact]
        public void SkipButtonJumpsToItsLabelAndAPlayedDialogueDoesNotShowAgain()
        {
            Start("game");
            Run("level 12");
            var lines = new List<string>();
            Until(() => Line() == "Welcome to my swamp!");
            Run("press Skip");
            Until(() => { lines.Add(Line()); return !Dialogue.IsShowing; }, 3f);
            Assert.Equal(new string[] { "Welcome to my swamp!", null }, lines.Distinct());
            Assert.Equal(20, Session.GetMovesCount());
            Assert.Null(Slot.interactive);
            Assert.All(new[] { new int2(0, 6), new int2(6, 6) }, p => Assert.IsType<ClickableGreySimpleBomb>(Slot.HasSlot(p).chip));
            Assert.False(ALVAVODialogue.IsShadedForAutoplayer);

            Run("level 12");
            Assert.False(Dialogue.IsShowing);
            Assert.Null(UnityEngine.Object.FindObjectOfType<ALVAVODialogue>());
        }
    }
}
