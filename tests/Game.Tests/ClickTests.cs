using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

namespace Game.Tests
{
    /// <summary>
    /// Click levels, bombs, blocks and special chips (issue 5) through the example's game scene and
    /// its typed commands: level 3 (HalloMatchClickRule, a grey bomb), 4 (MatchClickRule), 5 (swap:
    /// grey bomb, red colour bomb, side-lock block, pearls; icon set 2) and 6 (swap: multi-icon chips,
    /// StaticChipPhysics; icon set 1).
    /// </summary>
    public class ClickTests : GameTest
    {
        static T Content<T>(int x, int y) where T : ISlotContent
        {
            return At(x, y).Content().OfType<T>().First();
        }

        /// <summary>Repaints every simple chip on top of its slot with the colour letter color(x, y) gives (' ': left as it is).</summary>
        static void Paint(Func<int, int, char> color)
        {
            foreach (var slot in Slot.all.Values)
                if (slot.chip is SimpleChip && slot.GetCurrentContent() == slot.chip)
                {
                    char c = color(slot.position.x, slot.position.y);
                    if (c == ' ')
                        continue;
                    ((SimpleChip) slot.chip).Repaint(ColorOf(c));
                }
        }

        /// <summary>No two neighbours alike, hence no line and no group: (x + 2y) % n over n (3 or 4) letters.</summary>
        static char Pattern(string letters, int x, int y)
        {
            return letters[(x + 2 * y) % letters.Length];
        }

        static void Tap(int x, int y)
        {
            Host.Click(KitScene.SlotPoint(x, y));
        }

        // Job 1: a tap on a group of two clears it, the chips above fall, a move is spent and the
        // goal counts; a tap on a lone chip does nothing.
        [Fact]
        public void ClickLevelTapClearsAGroupAndALoneChipStays()
        {
            Start("game");
            Run("level 3");
            Assert.IsType<HalloMatchClickRule>(Session.rule);
            Paint((x, y) => x == 1 && y == 0 ? 'R' : Pattern("RGBY", x, y)); // reds at (0, 0) and (1, 0)
            string board = KitScene.Board();
            Run("tap 4 4");
            Assert.Equal(board, KitScene.Board());
            Assert.Equal(15, Session.GetMovesCount());

            var reds = new[] { At(0, 0).chip, At(1, 0).chip };
            var above = new[] { At(0, 1).chip, At(1, 1).chip };
            Run("tap 0 0");
            Assert.All(reds, chip => Assert.True(chip == null));
            Assert.Equal(new[] { At(0, 0).chip, At(1, 0).chip }, above);
            Assert.NotNull(At(0, 5).chip);
            Assert.Equal(14, Session.GetMovesCount());
            Assert.Equal(2, Session.score);
            Assert.Equal(8, Left(ItemColor.Red));
        }

        // Job 2: the extended click AI plays alone with the autoplayer, else as answered; the plain
        // one asks first.
        [Fact]
        public void ClickAIsPlayTheirClickLevelsToTheEnd()
        {
            Start("game");
            Run("level 3");
            Run("autoplayer on");
            Run("ai");
            PlayOut(120f);
            Assert.False(Question.main.Wait());
            Assert.True(Session.GetMovesCount() <= 13 && (Session.isWin || Session.GetMovesCount() == 0));

            Run("autoplayer off");
            Run("level 3");
            Run("ai");
            Host.Wait(3.5f);
            Run("answer 1");
            Until(() => Session.GetMovesCount() < 15, 5f);

            Run("level 4");
            Assert.IsType<MatchClickRule>(Session.rule);
            Run("ai");
            Assert.True(Question.main.Wait());
            Run("answer 0");
            PlayOut(120f);
            Assert.True(Session.GetMovesCount() < 10 && (Session.isWin || Session.GetMovesCount() == 0));
        }

        // Job 3: a tap sets the grey bomb off: every slot of the square around it is hit once (the
        // block beside it loses one layer, the pearl goes); the click AI taps it before a row of six
        // that no goal wants, through the slots the bomb says it blasts.
        [Fact]
        public void GreyBombBlastsItsSquareOnceAndTheClickAIPrefersIt()
        {
            Start("game");
            Run("level 5");
            var bomb = Content<ClickableGreySimpleBomb>(1, 1);
            var block = Content<SideLockBlock>(2, 2);
            var square = Slot.all.Values.Where(s => Math.Abs(s.position.x - 1) <= 1 && Math.Abs(s.position.y - 1) <= 1).ToList();
            Assert.Equal(square.Select(s => s.position).OrderBy(p => p.x * 10 + p.y), bomb.GetExplodingSlots().OrderBy(p => p.x * 10 + p.y));
            Assert.Contains(((MatchThreeSwapRule) Session.rule).FindMoves(true), m => m.from == m.to && m.from == bomb.slot.position && m.solution.potential == 9);
            var hit = square.Select(s => s.GetCurrentContent()).ToList();
            Tap(1, 1);
            Assert.Equal(2, block.layer);
            Assert.All(hit.Where(c => c != block), c => Assert.True(c.destroying));
            Assert.True(Slot.all.Values.Except(square).All(s => !s.GetCurrentContent().destroying));
            Assert.Equal(3 + 1 + 1 + 6, Session.score); // the bomb, the block's layer, the pearl and six chips
            KitScene.Settle();
            Assert.Equal(19, Session.GetMovesCount());
            Assert.Equal(1, Session.GetGoal<CollectionGoal>().count);

            Run("level 3");
            Paint((x, y) => y == 5 ? 'B' : "RG"[(x + y) % 2]);
            Run("autoplayer on");
            Run("ai");
            while (Session.GetMovesCount() == 15)
                Host.Frame();
            Assert.True(Content<ClickableGreySimpleBomb>(2, 2).destroying);
            Assert.Equal(11, Session.score);
        }

        // Job 4: the colour bomb shows the icon of the level's set; a tap or a match sets it off and
        // every chip of its colour is hit.
        [Fact]
        public void ColourBombShowsItsIconSetAndATapOrAMatchBlastsItsColour()
        {
            Start("game");
            Run("level 5");
            var bomb = Content<ClickableColoredNodeBomb>(5, 1);
            Assert.Same(ClickScene.IconSets[2], bomb.GetIcon().Sprite);
            Assert.Equal(ItemColor.Red, bomb.color);
            var reds = Slot.all.Values.Where(s => s.GetCurrentContent() is SimpleChip && s.chip.colored.color == ItemColor.Red).Select(s => s.chip).ToList();
            Assert.NotEmpty(reds);
            Tap(5, 1);
            Assert.True(bomb.destroying);
            Assert.All(reds, chip => Assert.True(chip.destroying));

            Run("level 5");
            bomb = Content<ClickableColoredNodeBomb>(5, 1);
            Paint((x, y) => (x == 3 && y == 1) || (x == 4 && y == 2) || (x == 0 && y == 6) ? 'R' : Pattern("GBYP", x, y));
            var far = At(0, 6).chip;
            Run("drag 4 2 4 1");
            Assert.True(bomb == null && far == null);
            Assert.Equal(19, Session.GetMovesCount());
        }

        // Job 5: the grey and the colour bomb swapped together (level 6: plain swap rule, static
        // physics) find their mix by name, either order, and blast the 5x5 square around the second.
        [Fact]
        public void TwoBombsSwappedTogetherSetOffTheirMix()
        {
            Start("game");
            Run("level 6");
            var grey = At(3, 1).chip;
            var bomb = At(4, 1).chip;
            var mix = Project.main.GetMix(grey, bomb);
            Assert.IsType<SquareBlastMix>(mix);
            Assert.Same(mix, Project.main.GetMix(bomb, grey));
            Assert.Null(Project.main.GetMix(grey, grey));

            Run("drag 3 1 4 1");
            Assert.True(grey == null && bomb == null);
            string[] rows = KitScene.Board().Split(Environment.NewLine);
            Assert.All(rows.Skip(3).Take(4), row => Assert.Equal("-----", row.Substring(2))); // x 2..6, y 0..3
            Assert.All(rows.Take(3).Concat(rows.Skip(3).Take(4).Select(r => r.Substring(0, 2))), row => Assert.DoesNotContain('-', row));
            Assert.Equal(9, Session.GetMovesCount());
        }

        // Job 6: each match beside the side-lock block lowers its counter; the last one destroys it
        // and frees its slot.
        [Fact]
        public void SideLockBlockCountsMatchesBesideItAndTheLastFreesItsSlot()
        {
            Start("game");
            Run("level 5");
            var block = Content<SideLockBlock>(2, 2);
            block.layer = 2;
            for (int layer = 1; layer >= 0; layer--)
            {
                // (1, 3), (2, 4) and (3, 3) red: the drag lines them up in row 3, beside the block.
                Paint((x, y) => (y == 3 && (x == 1 || x == 3)) || (x == 2 && y == 4) ? 'R' : Pattern("GBYP", x, y));
                Run("drag 2 4 2 3");
                Assert.Equal(layer, block ? block.layer : 0);
            }
            Assert.True(block == null);
            Assert.Null(At(2, 2).block);
            Assert.True(At(2, 2).gravity);
            Assert.True(char.IsUpper(KitScene.Board().Split(Environment.NewLine)[4][2]));
        }

        // Job 7: the pearl's glow follows its loop over its glowing time, and fades while the pearl
        // is destroyed (the grey bomb beside it blasts it; the pearl goal counts it).
        [Fact]
        public void FlashingPearlGlowsInItsLoopAndFadesWhileDestroyed()
        {
            Start("game");
            Run("level 5");
            var pearl = Content<FlashingPearl>(0, 2);
            var glow = new List<float>();
            for (int i = 0; i < 31; i++, Host.Frame())
                glow.Add(pearl.GlowingSprite.LocalTransparency);
            Assert.InRange(glow.Min(), 0f, 0.05f);
            Assert.InRange(glow.Max(), 0.95f, 1f);

            Tap(1, 1);
            Assert.True(pearl.destroying);
            Assert.Equal(1, Session.GetGoal<CollectionGoal>().count);
            glow.Clear();
            for (; pearl; Host.Frame())
                glow.Add(pearl.GlowingSprite.LocalTransparency);
            Assert.True(glow.Count > 5);
            Assert.All(glow.Zip(glow.Skip(1), (a, b) => b < a), Assert.True);
        }

        // Job 8: multi-icon chips, their goal counter and their collection effects show the icon
        // of the level's icon set.
        [Fact]
        public void MultiIconChipCounterAndEffectShowTheLevelsIconSet()
        {
            Start("game");
            Run("level 5");
            var set = ClickScene.IconSets[2];
            Assert.All(Enumerable.Range(2, 4), x => Assert.Same(set, ((MultiIconSimpleChip) At(x, 0).chip).GetIcon().Sprite));
            var counter = UnityEngine.Object.FindObjectsOfType<TargetCounterMultiIconColor>(false).Single();
            Assert.Equal("15", counter.label.text);
            Assert.False(counter.nodeTarget.GetComponent<UnityEngine.UI.Image>().enabled);
            Assert.Same(set, counter.nodeTarget.GetComponentInChildren<SpriteRenderer>().sprite);

            Paint((x, y) => y == 0 ? ' ' : x == 4 && y == 1 ? 'R' : Pattern("GBYP", x, y));
            Host.Drag(KitScene.SlotPoint(4, 1), KitScene.SlotPoint(4, 0)); // R R R R in row 0, three of them multi-icon
            while (Left(ItemColor.Red) == 15)
                Host.Frame();
            var effects = UnityEngine.Object.FindObjectsOfType<MultiIconCollectionEffect>(false);
            Assert.Equal(3, effects.Count(e => !e.icon.enabled && e.GetComponentsInChildren<SpriteRenderer>().Any(r => r.sprite == set)));
            Assert.Equal(11, Left(ItemColor.Red));
        }

        // Job 9: on the level that names StaticChipPhysics nothing falls into the holes a match leaves.
        [Fact]
        public void StaticChipPhysicsLeavesTheHolesOfAMatch()
        {
            Start("game");
            Run("level 6");
            Paint((x, y) => (y == 5 && (x == 0 || x == 2)) || (x == 1 && y == 6) ? 'R' : Pattern("GBY", x, y));
            string[] before = KitScene.Board().Split(Environment.NewLine);
            Run("drag 1 6 1 5"); // R R R at x 0..2 of row 5
            Host.Wait(1f);
            string[] after = KitScene.Board().Split(Environment.NewLine);
            Assert.Equal("---", after[1].Substring(0, 3));
            Assert.Equal(before.Skip(2), after.Skip(2));
            Assert.Equal(9, Session.GetMovesCount());
        }

        // Job 10: the colour bomb's blast launches an auto-killer effect at each slot it hits: its
        // particles play, and it is gone after their duration and lifetime.
        [Fact]
        public void BlastEffectsStartTheirParticlesAndEndAfterTheirTime()
        {
            Start("game");
            Run("level 5");
            int reds = Slot.all.Values.Count(s => s.chip is SimpleChip && s.chip.colored.color == ItemColor.Red);
            Tap(5, 1);
            var effects = UnityEngine.Object.FindObjectsOfType<AutoKillerEffect>(false);
            Assert.Equal(reds, effects.Length);
            Assert.All(effects, e => Assert.True(!e.IsComplete() && e.GetComponentInChildren<ParticleSystem>().isPlaying));
            Host.Wait(0.7f);
            Assert.All(effects, e => Assert.True(e));
            Host.Wait(0.2f);
            Assert.All(effects, e => Assert.True(e == null));
        }

        // A level 5 session saved after a move resumes after a restart with the block's layer, the
        // bombs, the pearl left, the multi-icon chips and the goal's multi-icon counter (the goal
        // writes and reads its counter's name).
        [Fact]
        public void SavedBombLevelResumesWithItsContentsAndCounter()
        {
            Start("game");
            Run("level 5");
            Tap(1, 1);
            KitScene.Settle();
            string board = KitScene.Board(), block = ClickScene.Look(At(2, 2).GetCurrentContent());
            int red = Left(ItemColor.Red), chips = UnityEngine.Object.FindObjectsOfType<MultiIconSimpleChip>(false).Length;

            Run("restart");
            Assert.Equal(5, Session.level);
            Assert.Equal(board, KitScene.Board());
            Assert.Equal(block, ClickScene.Look(At(2, 2).GetCurrentContent())); // its layer and counter
            Assert.Equal(1, Session.GetGoal<CollectionGoal>().count);
            var bomb = UnityEngine.Object.FindObjectsOfType<ClickableColoredNodeBomb>(false).Single();
            Assert.Equal(ItemColor.Red, bomb.color);
            Assert.Same(ClickScene.IconSets[2], bomb.GetIcon().Sprite);
            Assert.Equal(chips, UnityEngine.Object.FindObjectsOfType<MultiIconSimpleChip>(false).Length);
            Assert.Equal(red.ToString(), UnityEngine.Object.FindObjectsOfType<TargetCounterMultiIconColor>(false).Single().label.text);
        }
    }
}
