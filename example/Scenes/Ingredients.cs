using System;
using System.Collections.Generic;
using System.Linq;
using Union.Visuals;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The ingredient levels' part of the game scene, after the kit's: the multi-icon ingredient
    /// with three icons of blank art (sprites named Acorn, Cherry, Nut), the path with its outline,
    /// the holder, the ingredient counter and collection effect, and the "YouLose" page whose goal
    /// panel shows the failed counters. The watcher prints the path and the ingredients left of an
    /// ingredient level, the icons that appear and the counters that show Failed.
    /// </summary>
    public static class IngredientScene
    {
        /// <summary>The ingredients' art, by icon index.</summary>
        public static Sprite[] Icons { get; private set; }

        static HashSet<MonoBehaviour> shown;
        static string shownLeft;
        static SessionInfo shownPath;

        [ScenePart("game", 30)]
        static void BuildIngredients()
        {
            shown = new HashSet<MonoBehaviour>();
            shownLeft = null;
            shownPath = null;
            string[] names = { "Acorn", "Cherry", "Nut" };
            Icons = new Sprite[names.Length];
            var icons = new AnySprite[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                Icons[i] = KitScene.NewSprite(names[i]);
                icons[i] = KitScene.Make(names[i], KitScene.Prefabs).AddComponent<AnySprite>();
                icons[i].Sprite = Icons[i];
            }

            var chip = KitScene.Prefab<MultiIconIngredientChip>("Ingredient");
            chip.shortName = "Ingredient";
            chip.IconContainer = KitScene.Make("Icon", chip.transform).AddComponent<AnySprite>();
            chip.Icons = icons;
            KitScene.Prefab<IngredientPath>("IngredientPath").slotRenderer = KitScene.Prefab<SlotRenderer>("IngredientPathOutline");
            KitScene.Prefab<MultiIconIngredientHolder>("MultiIconIngredientHolder");

            var counter = KitScene.Prefab<TargetCounterMultiIconIngredient>("IngredientCounter");
            counter.label = KitScene.Make("Count", counter.transform).AddComponent<Text>();
            counter.CounterObject = counter.label.gameObject;
            counter.nodeTarget = KitScene.Make("Icon", counter.transform).AddComponent<Image>().transform; // the RectTransform an Image brings
            counter.nodeTarget.GetComponent<Image>().sprite = KitScene.Blank;
            counter.Icons = icons;
            counter.gameObject.AddComponent<ContentAnimator>().clips = new[] { "Complete", "Failed" }
                .Select(name => new ContentAnimator.Clip { name = name, length = 1f }).ToList();

            var effect = KitScene.Prefab<MultiIconIngredientCollectionEffect>("IngredientCollectionEffect");
            effect.icon = KitScene.Make("Icon", effect.transform).AddComponent<SpriteRenderer>();
            effect.icon.sprite = KitScene.Blank;

            var lose = KitScene.Page("YouLose");
            KitScene.Make("Goals", lose.transform).AddComponent<TargetPanelPreviewByFailed>().type = PreviewType.Current;
            var close = KitScene.UIButton("Close", lose.transform, () => SessionAssistant.main.QuitTo("FirstPage"));
            lose.gameObject.AddComponent<UIAutoplayerPage>().Buttons = new[] { new UIAutoplayerButton { Button = close } };
        }

        /// <summary>The names of the ingredient icons shown under the object (enabled renderers and images).</summary>
        public static string Icon(Component component)
        {
            return string.Join(" ", component.GetComponentsInChildren<SpriteRenderer>(true).Where(r => r.enabled).Select(r => r.sprite)
                .Concat(component.GetComponentsInChildren<Image>(true).Where(i => i.enabled).Select(i => i.sprite))
                .Where(Icons.Contains).Select(s => s.name).Distinct());
        }

        /// <summary>Prints an ingredient level's path and holder once, the ingredients left, the collection effects and the counters that show Failed.</summary>
        [Watcher]
        static void Watch()
        {
            if (shown == null)
                return;
            SessionInfo session = SessionInfo.current;
            var goal = session != null ? session.GetGoal<IngredientsGoal>() : null;
            if (goal == null)
                return;
            if (shownPath != session)
            {
                shownPath = session;
                shownLeft = null;
                Console.WriteLine("Ingredient path: " + Slots<IngredientPath>(s => -((IngredientPath) s.GetModifier(m => m is IngredientPath)).DistanceToHolder)
                    + " -> holder " + Slots<IngredientHolder>(s => 0));
            }
            string left = "Ingredients left: " + goal.count;
            if (left != shownLeft)
                Console.WriteLine(shownLeft = left);
            shown.RemoveWhere(b => b == null);
            foreach (var effect in UnityEngine.Object.FindObjectsOfType<MultiIconIngredientCollectionEffect>().Where(shown.Add))
                Console.WriteLine("Collected: an ingredient, icon " + Icon(effect));
            foreach (var counter in UnityEngine.Object.FindObjectsOfType<TargetCounterMultiIconIngredient>()
                .Where(c => c.GetComponent<ContentAnimator>().IsPlaying("Failed") && shown.Add(c)))
                Console.WriteLine("Counter: " + counter.label.text + " icon " + Icon(counter) + ", Failed");
        }

        /// <summary>The positions of the slots with a T modifier, in the order given.</summary>
        static string Slots<T>(Func<Slot, int> order)
        {
            return string.Join(", ", Slot.all.Values.Where(s => s.CheckModifier(m => m is T)).OrderBy(order).Select(s => s.position.x + " " + s.position.y));
        }
    }
}
