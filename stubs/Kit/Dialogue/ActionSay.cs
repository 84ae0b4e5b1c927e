// Stands in for the match-three kit's ActionSay: the dialogue step where a character says a line.
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Emits a SpeechBubble with the line, shows it and waits until it is clicked away (or times out,
/// or the dialogue is skipped), then hides and removes it. The speaker is the dialogue's Character
/// of that name.
/// </summary>
public class ActionSay : ActionInfo {

    static SpeechBubble active;

    /// <summary>A program start (PlayerLoop.Reset): no bubble shows.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        active = null;
    }

    public string text = string.Empty;
    public string character = string.Empty;
    public bool teletype = true;

    /// <summary>A bubble shows and waits for its tap: its click handler lies over the field.</summary>
    public static bool IsWaiting {
        get { return active && active.clickHandler.gameObject.activeInHierarchy; }
    }

    /// <summary>Clicks the bubble that shows, if any.</summary>
    public static void ClickOnBubble() {
        if (active && active.gameObject.activeInHierarchy)
            active.OnClick();
    }

    public override IEnumerator Logic() {
        if (IsSkipped())
            yield break;

        SpeechBubble bubble = Content.Emit<SpeechBubble>();
        bubble.transform.SetParent(dialogue.transform, false);
        bubble.Say(text, FindCharacter(), teletype);
        active = bubble;
        yield return bubble.Show();
        while (!bubble.clicked && !IsSkipped())
            yield return null;
        if (active == bubble)
            active = null;
        yield return bubble.Hide();
        bubble.Kill();
    }

    Character FindCharacter() {
        foreach (Character c in dialogue.GetComponentsInChildren<Character>(true))
            if (c.name == character)
                return c;
        return null;
    }

    public override void Deserialize(XElement xml) {
        XAttribute attribute = xml.Attribute("text");
        if (attribute != null)
            text = attribute.Value;
        attribute = xml.Attribute("character");
        if (attribute != null)
            character = attribute.Value;
        attribute = xml.Attribute("teletype");
        if (attribute != null)
            teletype = attribute.Value == "1";
    }
}
