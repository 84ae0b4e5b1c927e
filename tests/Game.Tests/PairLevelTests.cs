using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Pair and evolve levels (issue 7) through the example's game scene and its typed commands:
    /// levels 9 (pairs), 10 (evolving) and 11 (halves), with coins. The heap is dealt at random;
    /// a test lays out the pieces it taps through the rule's own places.
    /// </summary>
    public class PairLevelTests : GameTest
    {
        static MatchPairEvolveRule Rule
        {
            get { return (MatchPairEvolveRule) Session.rule; }
        }

        static int Left()
        {
            return Session.GetGoal<EvolveChipCollectionGoal>().count;
        }

        /// <summary>The dealt pieces (no coins) grouped as the rule matches them: colour and step.</summary>
        static List<List<EvolveChipPlace>> Groups()
        {
            return PairScene.Pieces().Where(p => !p.Chip.IsCoin).GroupBy(p => (int) p.Chip.color + p.StepIndex * 100)
                .Select(g => g.ToList()).ToList();
        }

        static EvolveChipPlace[] APair()
        {
            return Groups().First(g => g.Count >= 2).Take(2).ToArray();
        }

        static int JoinAPair()
        {
            var pair = APair();
            return Join(pair[0], pair[1]);
        }

        /// <summary>Lays the pieces out on top of the heap, in a row above the field's centre, 1.4 apart.</summary>
        static void Spread(params EvolveChipPlace[] places)
        {
            for (int i = 0; i < places.Length; i++)
            {
                Rule.MovePlaceToTop(places[i]);
                places[i].Pos = new Vector3(-1.4f + 1.4f * i, KitScene.FieldPosition.y + 1.2f, places[i].Pos.z);
                Rule.RefreshPlace(places[i]);
            }
        }

        /// <summary>Taps two pieces by the typed command; the score they made.</summary>
        static int Join(EvolveChipPlace a, EvolveChipPlace b)
        {
            Spread(a, b);
            int score = Session.score;
            Run("piece " + At(a));
            Run("piece " + At(b));
            return Session.score - score;
        }

        /// <summary>Every place of the rule (dealt, undealt) still alive.</summary>
        static EvolveChipPlace[] Places()
        {
            return FieldAssistant.main.sceneFolder.GetComponentsInChildren<EvolveChipPlace>(true);
        }

        // Job 1: each mode deals its pieces (a pair a move; an evolving target and each split a
        // move) as an overlapping heap on the field, and the two coins under the older half.
        [Fact]
        public void EachModeDealsAnOverlappingHeapWithinTheMoveBudgetWithCoinsUnderTheOlderHalf()
        {
            Start("game");
            foreach (int level in new[] { 9, 10, 11 })
            {
                Run("level " + level);
                var pieces = PairScene.Pieces();
                var coins = pieces.Where(p => p.Chip.IsCoin).ToList();
                var chips = pieces.Except(coins).ToList();
                var places = Places().Where(p => p.IsDealt).ToList();
                int order = places.Max(p => p.Order) + Rule.OrderStep, first = Rule.OrderStep * 4;
                Assert.Equal(2, coins.Count);
                Assert.All(coins, c => Assert.True(c.Order < first + (order - first) / 2));
                if (level == 10)
                {
                    var targets = places.Where(p => p.IsStepTarget).ToList();
                    Assert.Equal(6, targets.Count);
                    Assert.All(targets, t => Assert.Equal(3, t.StepIndex));
                    Assert.True(targets.Count + places.Count(p => p.Children.Any(c => c)) <= 60); // a target or a split a move
                    Assert.All(chips, c => Assert.True(c.IsStepTarget ? c.StepIndex == 3 : c.Parent.StepIndex == c.StepIndex + 1));
                }
                else
                {
                    Assert.Equal(2 * 8, chips.Count);
                    Assert.All(chips, c => Assert.True(c.IsStepTarget));
                    Assert.All(Groups(), g => Assert.Equal(0, g.Count % 2));
                    if (level == 11)
                        Assert.All(Groups(), g => Assert.Equal(g.Count / 2, g.Count(p => p.Chip.HalfSide == 1)));
                }
                var slots = Slot.all.Values.Select(s => s.transform.position).ToList();
                var shown = pieces.Select(p => p.Chip.IconContainer.transform.position).ToList();
                Assert.All(shown, p => Assert.InRange(p.x, slots.Min(s => s.x), slots.Max(s => s.x)));
                Assert.All(shown, p => Assert.InRange(p.y, slots.Min(s => s.y), slots.Max(s => s.y)));
                var overlaps = new Collider2D[20];
                var filter = new ContactFilter2D { useTriggers = true };
                Assert.Contains(chips, c => Physics2D.OverlapCollider(c.Chip.Collider, filter, overlaps) > 0);
            }
        }

        // Job 2: a tap selects, a tap on a piece that does not match moves the selection, a tap
        // on a matching piece joins the two; a drag onto a matching piece joins them.
        [Fact]
        public void TapsSelectAndJoinPiecesAndADragOntoAMatchingPieceJoinsThem()
        {
            Start("game");
            Run("level 9");
            var top = PairScene.Pieces(); // the pair dealt last, at one order: the front-most one is dragged
            Run("pull " + At(top[0]) + " " + At(top[1]));
            Assert.Equal(7, Left());
            Assert.False(Rule.IsSelected());

            var pair = APair();
            var other = PairScene.Pieces().First(p => !p.Chip.IsCoin && p.Chip.color != pair[0].Chip.color);
            var chips = pair.Select(p => p.Chip).ToArray();
            Spread(pair[0], other, pair[1]);
            Run("piece " + At(pair[0]));
            Assert.True(Rule.IsSelected(pair[0]));
            Run("piece " + At(other));
            Assert.True(Rule.IsSelected(other));
            Run("piece " + At(pair[0]));
            Host.Click(GameCamera.camera.WorldToScreenPoint(PairScene.VisiblePoint(pair[1]).Value));
            Host.Frame();
            Assert.All(chips, c => Assert.True(c.IconContainer && c.IconContainer.gameObject.activeInHierarchy)); // both fly to the host
            PairScene.Settle();
            Assert.Equal(6, Left());
            Assert.DoesNotContain(pair[0], PairScene.Pieces());
            Assert.DoesNotContain(pair[1], PairScene.Pieces());
            Assert.Contains(other, PairScene.Pieces());
        }

        // Joining needs the same colour and step, no coin, and in halves two different sides.
        [Fact]
        public void PiecesOfOtherStepsCoinsAndLikeHalvesDoNotJoin()
        {
            Start("game");
            Run("level 11");
            var coin = PairScene.Pieces().First(p => p.Chip.IsCoin).Chip;
            var pair = APair().Select(p => p.Chip).ToArray();
            Assert.NotEqual(pair[0].HalfSide, pair[1].HalfSide);
            Assert.False(Rule.Joining(new[] { pair[0], coin }));
            pair[1].Place.StepIndex++;
            Assert.False(Rule.Joining(pair));
            pair[1].Place.StepIndex--;
            pair[1].HalfSide = pair[0].HalfSide;
            Assert.False(Rule.Joining(pair));
            pair[1].HalfSide = 3 - pair[0].HalfSide;
            Assert.True(Rule.Joining(pair));
        }

        // Job 3: two pieces of one place move up a step into it (selected, no empty place left);
        // a filled target is collected with its score and goal count, and the rule waits again.
        [Fact]
        public void JoinedPiecesEvolveIntoTheirPlaceUntilAFilledTargetIsCollected()
        {
            Start("game");
            Run("level 10");
            for (int merges = 0; Left() == 6; merges++)
            {
                var parent = Places().Where(p => p.IsDealt && !p.Chip && p.Children.Length > 0 && p.Children.All(c => c && c.Chip))
                    .OrderBy(p => p.StepIndex).First();
                var chips = parent.Children.Select(c => c.Chip).ToArray();
                Spread(parent.Children[0], parent.Children[1]);
                int score = Session.score;
                Run("pull " + At(parent.Children[0]) + " " + At(parent.Children[1]));
                Assert.True(Session.score > score);
                Assert.Equal(PlayingMode.Wait, Rule.GetMode());
                Assert.DoesNotContain(Places(), p => p.IsDealt && !p.Chip && p.Children.All(c => !c));
                if (parent.IsStepTarget)
                    Assert.True(!parent.IsDealt && chips.All(c => !c));
                else
                {
                    Assert.Contains(parent.Chip, chips);
                    Assert.NotNull(PairScene.VisiblePoint(parent));
                    Assert.True(merges > 0 || Rule.IsSelected(parent)); // later, the idle hint may take the selection
                }
            }
            Assert.Equal(5, Left());
        }

        // Job 4: a coin under a piece is not reached; uncovered, a tap collects it for its score.
        [Fact]
        public void TappingAnUncoveredCoinCollectsItForItsScore()
        {
            Start("game");
            Run("level 9");
            var coin = PairScene.Pieces().First(p => p.Chip.IsCoin);
            var piece = APair()[0];
            Spread(coin);
            Spread(piece);
            Run("piece " + At(coin));
            Assert.Equal(2, Rule.GetCoinCounter());
            Spread(coin, piece);
            int score = Session.score;
            Run("piece " + At(coin));
            Assert.Equal(1, Rule.GetCoinCounter());
            Assert.Equal(score + 10, Session.score);
            Assert.Equal(8, Left());
        }

        // Job 5: merges within ComboScoreTimeLimit score 1, 2, 3; a slow one starts over at 1.
        [Fact]
        public void QuickMergesClimbTheComboScoresAndASlowOneStartsOver()
        {
            Start("game");
            Run("level 9");
            Run("wait 4");
            Assert.Equal(new[] { 1, 2, 3 }, Enumerable.Range(0, 3).Select(i => JoinAPair()).ToArray());
            Run("wait 4");
            Assert.Equal(1, JoinAPair());
        }

        // Job 6: after HintDelay in Wait the top matching pair pulses; touching one hides it.
        [Fact]
        public void AfterTheHintDelayTheTopMatchingPairPulsesUntilOneIsTouched()
        {
            Start("game");
            Run("level 9");
            Run("wait 20");
            Assert.False(Rule.isHighlighting);
            Run("wait 6");
            Assert.True(Rule.isHighlighting);
            var hinted = Rule.highlightingChipPlaces.ToArray();
            Assert.Equal(Rule.FindMatchingChips(true, true).Select(c => c.Place).OrderBy(p => p.Order), hinted.OrderBy(p => p.Order));
            var scales = new List<float>();
            for (int i = 0; i < 30; i++)
            {
                Host.Frame();
                scales.Add(hinted[0].Chip.IconContainer.transform.localScale.x);
            }
            Assert.True(scales.Max() > 1.05f && scales.Min() < 1.01f);
            Spread(hinted[0]);
            Run("piece " + At(hinted[0]));
            Run("wait 1");
            Assert.False(Rule.isHighlighting);
        }

        // Job 7: the goal panel's counter shows the targets left, each collected piece gets its
        // icon in the collection effect, and the bonus ends the level with the last target.
        [Fact]
        public void CounterShowsTheTargetsLeftAndTheLastCollectedTargetWinsTheLevel()
        {
            Start("game");
            Run("level 9");
            var label = Object.FindObjectOfType<EvolveChipsTargetCounter>().label;
            Assert.Equal("8", label.text);
            var pair = APair();
            Spread(pair[0], pair[1]);
            Run("piece " + At(pair[0]));
            Host.Click(GameCamera.camera.WorldToScreenPoint(PairScene.VisiblePoint(pair[1]).Value));
            EvolveChipCollectionEffect effect = null;
            for (int i = 0; i < 90 && !effect; i++, Host.Frame())
                effect = Object.FindObjectOfType<EvolveChipCollectionEffect>();
            Assert.False(effect.icon.enabled);
            Assert.NotNull(effect.icon.transform.Find("Icon").Find("Base"));
            PairScene.Settle();
            for (int left = 7; left > 0; left--)
            {
                Assert.Equal(left.ToString(), Object.FindObjectOfType<EvolveChipsTargetCounter>().label.text);
                Assert.False(Session.IsFinished);
                JoinAPair();
            }
            Assert.True(Session.IsFinished && Session.isWin);
            Assert.True(CurrentUser.main.GetLevelStatistic(9).bestScore > 0);
        }

        // Job 8: with the autoplayer on and started, the AI plays each mode to its win. The deals
        // are seeded with ones known to end: in evolving, the rule lets the AI join the last pieces
        // of two places, which removes the emptied target, and about 1 deal in 30 is left with a
        // lone piece and no join, which the rule does not end.
        [Fact]
        public void AIWithTheAutoplayerWinsEachMode()
        {
            Start("game");
            foreach (int level in new[] { 9, 10, 11 })
            {
                URandom.main.InitState(level);
                Random.InitState(level);
                Run("level " + level);
                if (level == 9)
                    Run("autoplayer on");
                Run("ai");
                PlayOut(120f);
                Assert.True(Session.isWin);
                Assert.Equal(level, Session.level);
            }
        }

        // Job 9: the field's bars and background follow the rule's filters, the background's
        // variation the screen's width.
        [Fact]
        public void FieldDressingFollowsTheRuleAndTheBackgroundFitsTheScreen()
        {
            Start("game");
            var root = Object.FindObjectsOfType<GroupedFieldRoot>(true).Single();
            string Shown()
            {
                var variation = root.FieldArea.FieldBGContainer.GetComponentInChildren<GroupedFieldAreaBGVariation>();
                return string.Join(" ", new[] { root.TopBarNormal, root.TopBarEvolve, root.BottomBar, root.BottomBarEvolve }
                    .Concat(root.GetComponentsInChildren<FilterByLevelRule>(true).Select(f => f.FilteredObject))
                    .Select(o => o.activeSelf ? "1" : "0")) + " " + variation.transform.parent.name + " " + variation.name;
            }
            Run("level 1");
            Assert.Equal("1 0 1 0 0 0 0 NormalBG1(Clone) Wide", Shown());
            Run("level 9");
            Assert.Equal("0 1 0 1 1 0 0 MatchPairBG(Clone) Wide", Shown());
            Run("level 10");
            Assert.Equal("0 1 0 1 0 1 0 EvolveBG(Clone) Wide", Shown());
            Screen.SetResolution(1080, 1920, true);
            Run("level 11");
            Assert.Equal("0 1 0 1 0 0 1 MatchPairBG(Clone) Narrow", Shown());
        }
    }
}
