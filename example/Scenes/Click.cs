/*
 * Builds the click levels' prefabs into the game scene at order 20. It relies on KitScene, whose
 * earlier parts create Prefabs, Blank and ChipColors. BuildClick makes three blank icon sprites
 * with matching icon prefabs. It then sets up the click rules, the bombs with their blast effect
 * and mix, the block, the pearl, the chip, the counter and the collection effect; most of the slot
 * contents go through Piece, which gives each one art, an animator clip and a sound. Icons reports
 * which of the IconSets sprites are visible under an object. Look and the look command use it to
 * describe slots and counters, and Watch uses it with shownEffects to print each new effect once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Union.Visuals;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The click levels' part of the game scene, after the kit's: the click rules, the clickable
    /// bombs with their blast effect and mix, the side-lock block, the flashing pearl, the
    /// multi-icon chip, counter and collection effect, with three icon sets of blank art (sprites
    /// named Set0..Set2). `look` tells what a slot or the goal panel shows; the watcher prints the
    /// blast and multi-icon effects as they appear.
    /// </summary>
    public static class ClickScene
    {
        /// <summary>The art of the icon sets, by set index.</summary>
        public static Sprite[] IconSets { get; private set; }

        /// <summary>
        /// The effects already printed. BuildClick replaces the set on every start, and Watch drops
        /// destroyed entries.
        /// </summary>
        static HashSet<MonoBehaviour> shownEffects;

        /// <summary>
        /// Order 20 puts this after KitScene.BuildKit (10), which creates the Prefabs root and
        /// Blank used below.
        /// </summary>
        [ScenePart("game", 20)]
        static void BuildClick()
        {
            shownEffects = new HashSet<MonoBehaviour>();
            IconSets = new Sprite[3];
            var icons = new AnySprite[3];
            // For each set index i there is a sprite "Set"+i and an icon prefab showing it, tinted
            // through ChipColors. The bomb, the chip and the counter all share the icons array.
            for (int i = 0; i < 3; i++)
            {
                IconSets[i] = KitScene.NewSprite("Set" + i);
                icons[i] = KitScene.Make("IconSet" + i, KitScene.Prefabs).AddComponent<AnySprite>();
                icons[i].Sprite = IconSets[i];
                icons[i].gameObject.AddComponent<SetSpriteColor>().colors = KitScene.ChipColors;
            }

            KitScene.Prefab<HalloMatchClickRule>("HalloMatchClickRule");
            KitScene.Prefab<MatchClickRule>("MatchClickRule");

            var blast = KitScene.Prefab<AutoKillerEffect>("BlastEffect");
            // The MainModule is a struct, but its setters write through to the particle system.
            // The sparks run for 0.5 s, and each particle lives 0.3 s.
            var sparks = KitScene.Make("Sparks", blast.transform).AddComponent<ParticleSystem>().main;
            sparks.duration = 0.5f;
            sparks.startLifetimeMultiplier = 0.3f;

            var grey = Piece<ClickableGreySimpleBomb>("GreyBomb", "Destroying", 0.3f);
            var bomb = Piece<ClickableColoredNodeBomb>("ColorBomb", "Destroying", 0.3f);
            bomb.gameObject.AddComponent<SetSpriteColor>().colors = KitScene.ChipColors;
            bomb.IconContainer = KitScene.Make("Icon", bomb.transform).AddComponent<AnySprite>();
            bomb.Icons = icons;
            bomb.blastEffect = blast;
            // A grey bomb meeting a colour bomb uses this mix, whose component sits on the project
            // object itself.
            Project.main.bombMixes.Add(new BombMix { firstBomb = grey, secondBomb = bomb, mix = Project.main.gameObject.AddComponent<SquareBlastMix>() });

            var block = Piece<SideLockBlock>("SideLock", "Destroying", 0.3f);
            // The block carries a second clip, LayerDown (0.2 s), next to the Destroying clip that
            // Piece adds.
            block.animator.clips.Add(new ContentAnimator.Clip { name = "LayerDown", length = 0.2f });
            block.counter = KitScene.Make("Counter", block.transform).AddComponent<Text>();

            var pearl = Piece<FlashingPearl>("Pearl", "Destroying", 0.5f);
            pearl.GlowingSprite = KitScene.Make("Glow", pearl.transform).AddComponent<AnySprite>();
            pearl.GlowingSprite.Sprite = KitScene.Blank;

            // A clip length of 0 gives this chip's Destroying clip no duration.
            var chip = Piece<MultiIconSimpleChip>("MultiIconChip", "Destroying", 0f);
            chip.color = ItemColor.Red;
            chip.gameObject.AddComponent<SetSpriteColor>().colors = KitScene.ChipColors;
            chip.IconContainer = KitScene.Make("Icon", chip.transform).AddComponent<AnySprite>();
            chip.Icons = icons;

            var counter = KitScene.Prefab<TargetCounterMultiIconColor>("MultiIconCounter");
            counter.label = KitScene.Make("Label", counter.transform).AddComponent<Text>();
            var node = KitScene.Make("Icon", counter.transform).AddComponent<Image>(); // the Image makes its RectTransform first
            node.sprite = KitScene.Blank;
            counter.nodeTarget = node.transform;
            counter.Icons = icons;

            var effect = KitScene.Prefab<MultiIconCollectionEffect>("CollectionEffect");
            effect.icon = KitScene.Make("Icon", effect.transform).AddComponent<SpriteRenderer>();
        }

        /// <summary>A slot content prefab with blank art, an animator with one clip and a sound.</summary>
        static T Piece<T>(string name, string clip, float length) where T : ILiveContent
        {
            // The content stays under the inactive Prefabs root and is registered in Content by
            // its name, through KitScene.Prefab.
            var content = KitScene.Prefab<T>(name);
            content.gameObject.AddComponent<SpriteRenderer>().sprite = KitScene.Blank;
            content.animator = content.gameObject.AddComponent<ContentAnimator>();
            content.animator.clips.Add(new ContentAnimator.Clip { name = clip, length = length });
            content.sound = content.gameObject.AddComponent<ContentSound>();
            return content;
        }

        /// <summary>The set names of the icons shown under the object (enabled renderers of a set's sprite).</summary>
        static string Icons(Component component)
        {
            // Inactive children are searched too, but only enabled renderers and images whose
            // sprite is one of the IconSets count. Names are deduplicated, giving for example "
            // icon Set0 icon Set2", or "" when none shows.
            var sets = component.GetComponentsInChildren<SpriteRenderer>(true).Where(r => r.enabled && r.sprite != null && IconSets.Contains(r.sprite))
                .Select(r => r.sprite.name).Concat(component.GetComponentsInChildren<Image>(true).Where(i => i.enabled && IconSets.Contains(i.sprite)).Select(i => i.sprite.name));
            return string.Concat(sets.Distinct().Select(s => " icon " + s));
        }

        public static string Look(ISlotContent content)
        {
            // The result is the name, the colour if the content is coloured, then the layer (with
            // the counter text for a side-lock block), the glow and the icons.
            string text = content.name + (content.colored != null ? " " + content.colored.color : "");
            var layered = content as ILayered;
            if (layered != null)
                text += " layer " + layered.layer + (content is SideLockBlock ? " (counter " + ((SideLockBlock) content).counter.text + ")" : "");
            var pearl = content as FlashingPearl;
            if (pearl != null)
                text += " glow " + pearl.GlowingSprite.LocalTransparency.ToString("0.00");
            return text + Icons(content);
        }

        [Command("look", "look [x y]: what the slot holds (contents, colour, layer, glow, icon), else the goal counters shown")]
        static void LookCommand(string[] args)
        {
            // With coordinates it describes that slot's contents, joined by " / ". Without them it
            // lists the active colour counters.
            if (args.Length >= 2)
            {
                var slot = Slot.HasSlot(new int2(int.Parse(args[0]), int.Parse(args[1])));
                Console.WriteLine(slot == null ? "No slot." : slot.Content().Any() ? string.Join(" / ", slot.Content().Select(Look)) : "Empty.");
                return;
            }
            // Inactive counters are skipped.
            foreach (var counter in UnityEngine.Object.FindObjectsOfType<TargetCounterColor>(false))
                Console.WriteLine("Counter " + counter.color + " " + counter.label.text + Icons(counter));
        }

        /// <summary>Prints the blast effects and the collection effects with icons that appeared this frame.</summary>
        [Watcher]
        static void Watch()
        {
            // This watcher runs in every scene, so it does nothing until BuildClick has run, for
            // example when the "empty" scene is playing.
            if (shownEffects == null)
                return;
            // Unity's == reports destroyed objects as null, so this prunes effects that are gone.
            shownEffects.RemoveWhere(e => e == null);
            // HashSet.Add returns false for effects seen before, so this Where both filters and
            // records them; ToList makes that happen exactly once. A collection effect counts only
            // once it shows an icon, so one that gains its icon later is printed then.
            var added = UnityEngine.Object.FindObjectsOfType<IEffect>(false).Cast<MonoBehaviour>()
                .Concat(UnityEngine.Object.FindObjectsOfType<CollectionEffect>(false).Where(e => Icons(e) != ""))
                .Where(shownEffects.Add).ToList();
            // Effects are grouped by name plus " sparks" when a blast has particles playing, or by
            // name plus its icons for a collection effect. Two new blasts print as "2 <name>
            // sparks".
            if (added.Count > 0)
                Console.WriteLine("Effects: " + string.Join(", ", added.GroupBy(e => e.name + (e is IEffect
                    ? (e.GetComponentsInChildren<ParticleSystem>().Any(p => p.isPlaying) ? " sparks" : "") : Icons(e))).Select(g => g.Count() + " " + g.Key)));
        }
    }
}
