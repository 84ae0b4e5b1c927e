using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Dialogues, tutorials and story levels in the game scene, after the kit's and the pair levels'
    /// parts: the dialogue prefab (two characters, a shader, a skip button), the speech bubble, the
    /// tutorial hand, the slot highlights, the story rule with its background, the story bar and the
    /// background animators on the field root and area, and a story fader with its button on the
    /// first page. `press Bubble` taps the bubble, `press Skip` the skip button, `press Story` starts
    /// the story level through the fader; the watcher prints what the dialogue shows.
    /// </summary>
    public static class DialogueScene
    {
        /// <summary>The level the first page's Story button starts.</summary>
        const int StoryLevel = 14;

        static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
        static StoryFader fader;

        [ScenePart("game", 50)]
        static void Build()
        {
            shown.Clear();
            var dialogue = KitScene.Prefab<ALVAVODialogue>("TutorialDialogue");
            dialogue.Shader = KitScene.Art("Shader", dialogue.transform);
            dialogue.Shader.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0.6f);
            dialogue.SkipButton = KitScene.Make("Skip", dialogue.transform).AddComponent<Button>();
            Character("Witch", dialogue.transform, new Vector3(-5f, 2f, 0f), new Vector3(1f, 1f, 0f));
            Character("Cat", dialogue.transform, new Vector3(5f, 2f, 0f), new Vector3(-1f, 1f, 0f));

            var bubble = KitScene.Prefab<SpeechBubble>("SpeechBubble");
            bubble.transform.localPosition = new Vector3(0f, 3.5f, -1f);
            Clips(bubble.GetComponent<ContentAnimator>(), "Show", "Hide");
            bubble.labelTMP = KitScene.Make("Text", bubble.transform).AddComponent<TextMeshPro>();
            bubble.teletypeLetterScale = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            bubble.clickHandler = KitScene.Make("Bubble", bubble.transform).AddComponent<Button>();
            var arrow = KitScene.UIObject("Arrow", bubble.transform);
            arrow.localPosition = new Vector3(0f, -1f, 0f);
            bubble.arrow = arrow;

            KitScene.Prefab<DialogueHelper>("DialogueHelper").gameObject.AddComponent<SpriteRenderer>().sprite = KitScene.Blank;
            Clips(KitScene.Prefab<SlotHighlight>("SlotHighlight").gameObject.AddComponent<ContentAnimator>(), "Show", "Hide");
            Clips(KitScene.Prefab<EvolveSlotHighlight>("EvolveSlotHighlight").gameObject.AddComponent<ContentAnimator>(), "Show", "Hide");

            var story = KitScene.Prefab<StoryRule>("StoryRule");
            story.ContentBG = Background("StoryBackground", KitScene.Prefabs, "Dawn", 2f);

            // The field root and area of the pair levels' part carry the story bar and animated backgrounds.
            var root = Object.FindObjectsOfType<GroupedFieldRoot>(true).First();
            root.TopBarStory = KitScene.Make("TopBarStory", root.transform);
            root.TopBarStory.SetActive(false);
            KitScene.UIButton("StoryExit", root.TopBarStory.transform, () => root.ExitFromStory("FirstPage"));
            foreach (var normal in Object.FindObjectsOfType<GroupedFieldArea>(true).First().NormalBGs)
                Animate(normal, "Storm", 1f);

            var first = KitScene.Pages.Find("FirstPage");
            fader = KitScene.Make("StoryFader", first).AddComponent<RectTransform>().gameObject.AddComponent<StoryFader>();
            fader.FaderLayer = KitScene.Make("FaderLayer", fader.transform).AddComponent<Image>();
            fader.FaderLayer.color = Color.black;
            fader.FaderLayer.gameObject.SetActive(false);
            // As a scene's persistent call, it does nothing once the fader is gone.
            KitScene.UIButton("Story", first, () => { if (fader) fader.StartFaderForSessionLoading(StoryLevel); });
        }

        static void Character(string name, Transform parent, Vector3 position, Vector3 mouth)
        {
            var character = KitScene.Art(name, parent).AddComponent<Character>();
            character.transform.localPosition = position;
            character.currentPose = KitScene.Make("Talk", character.transform).AddComponent<CharacterPose>();
            character.currentPose.bubbleConnector = KitScene.Make("Mouth", character.currentPose.transform).transform;
            character.currentPose.bubbleConnector.localPosition = mouth;
        }

        static void Clips(ContentAnimator animator, params string[] names)
        {
            animator.clips = names.Select(n => new ContentAnimator.Clip { name = n, length = 0.25f }).ToList();
        }

        static void Animate(GameObject background, string clip, float length)
        {
            background.AddComponent<StoryAnimator>().Clips = new[] { clip };
            background.AddComponent<ContentAnimator>().clips.Add(new ContentAnimator.Clip { name = clip, length = length });
        }

        static GameObject Background(string name, Transform parent, string clip, float length)
        {
            var background = KitScene.Make(name, parent);
            KitScene.Art("Wide", background.transform).AddComponent<GroupedFieldAreaBGVariation>().FieldBGWidthMax = 2400f;
            Animate(background, clip, length);
            return background;
        }

        /// <summary>The letters of the bubble's line that show: each letter's quad has grown from nothing.</summary>
        public static string ShownText(SpeechBubble bubble)
        {
            var info = bubble.labelTMP.textInfo;
            if (!bubble.teletype || info.meshInfo.Length == 0)
                return bubble.labelTMP.text;
            var vertices = info.meshInfo[0].mesh.vertices;
            int count = 0;
            while (count < info.characterCount && (!info.characterInfo[count].isVisible
                || vertices[info.characterInfo[count].vertexIndex + 2] != vertices[info.characterInfo[count].vertexIndex]))
                count++;
            return bubble.labelTMP.text.Substring(0, count);
        }

        /// <summary>Prints, when they change: the dialogue, its shader, skip button and bubble (word by word as
        /// its letters show), the touch limit, the hand, the highlight, the background animation, the story bar and fader.</summary>
        [Watcher]
        static void Watch()
        {
            if (KitScene.Pages == null)
                return;
            var dialogue = Object.FindObjectOfType<ALVAVODialogue>();
            Show("dialogue", Dialogue.IsShowing ? "Dialogue: showing" : "Dialogue: over");
            Show("shader", dialogue != null && dialogue.Shader != null && dialogue.Shader.activeSelf ? "Shader: on" : "Shader: off");
            Show("skip", dialogue != null && dialogue.SkipButton != null && dialogue.SkipButton.gameObject.activeSelf ? "Skip button: shown" : "Skip button: hidden");
            var bubble = Object.FindObjectOfType<SpeechBubble>();
            string line = "Bubble: closed";
            if (bubble != null)
            {
                string text = ShownText(bubble), full = bubble.labelTMP.text;
                int words = text == full ? text.Length : text.LastIndexOf(' ');
                var speaker = bubble.arrowConnector ? bubble.arrowConnector.GetComponentInParent<Character>() : null;
                line = (speaker ? speaker.name : "Bubble") + ":"
                    + (words > 0 ? " " + text.Substring(0, words) : "") + (text == full ? "" : " ...");
            }
            Show("bubble", line);
            Show("touch", Slot.interactive == null ? "Touch: anywhere" : Slot.interactive.Count == 0 ? "Touch: nowhere" : "Touch: only " + string.Join(" ", Slot.interactive));
            Show("hand", Object.FindObjectOfType<DialogueHelper>() != null ? "Hand: pointing" : "Hand: none");
            Show("highlight", Object.FindObjectsOfType<SlotHighlight>(false).Any(h => !h.hidden) ? "Highlight: shown" : "Highlight: none");
            var animator = Object.FindObjectsOfType<StoryAnimator>(false).FirstOrDefault(a => a.Animator && a.Animator.IsPlaying());
            Show("animation", animator != null ? "Background plays: " + animator.Clips.FirstOrDefault(c => animator.Animator.IsPlaying(c)) : "Background: still");
            var root = GroupedFieldRoot.current;
            Show("bar", root != null && root.TopBarStory != null && root.TopBarStory.activeInHierarchy ? "Story bar: shown" : "Story bar: hidden");
            Show("fader", !fader ? "Story fader: gone" : !fader.FaderLayer.gameObject.activeSelf ? "Story fader: clear"
                : "Story fader: " + (fader.IsFaderOn ? "fading in" : "fading out"));
        }

        /// <summary>Prints the line when it changed; the first one after the start is the quiet state, not printed.</summary>
        static void Show(string key, string line)
        {
            string last;
            bool known = shown.TryGetValue(key, out last);
            shown[key] = line;
            if (known && last != line)
                System.Console.WriteLine(line);
        }
    }
}
