/*
 * A dialogue action that plays or waits on a StoryAnimator found under the grouped field area's
 * background container. Logic waits for current playback to end when no clip is named, plays the
 * clip and waits for it when wait is set, and otherwise starts it and moves on. When the dialogue
 * completes, the ALVAVODialogue shader is turned off. clipName, target and wait round-trip as XML
 * attributes, with "-" standing for no clip.
 */
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

public class ActionAnimation
	: ActionInfo
{
	public enum Targets
	{
		FieldBG,
	}

	public Targets target;
	public string clipName;
    public bool wait = true;

	public override IEnumerator Logic()
	{
		if (IsSkipped()) { yield break; }

		StoryAnimator animator = null;

		// The animator is looked up only for FieldBG with a current session and a
		// GroupedFieldArea; in every other case Logic ends without doing anything. The true
		// argument lets inactive children be found.
		if (this.target == Targets.FieldBG && SessionInfo.current != null && FieldArea.main is GroupedFieldArea)
		{
			animator = ((GroupedFieldArea)FieldArea.main).FieldBGContainer.GetComponentInChildren<StoryAnimator>(true);
		}

		if (animator != null)
		{
			ContentAnimator contentAnimator = animator.Animator;
			// A missing clip name means waiting for whatever is already playing, checking every
			// quarter second.
			if (string.IsNullOrEmpty(this.clipName))
			{
				while(contentAnimator.IsPlaying())
				{
					yield return new WaitForSeconds(0.25f);
				}
			}
			else if (this.wait)
			{
				yield return contentAnimator.PlayAndWait(this.clipName);
			}
			else
			{
				contentAnimator.Play(this.clipName);
			}
		}
	}

    public override void OnDialogueCreated() 
	{
	}

	public override void OnDialogueComplete() 
	{
		if (this.dialogue is ALVAVODialogue)
		{
			((ALVAVODialogue)this.dialogue).SetShader(false);
		}
	}

	public override void Deserialize(XElement xml)
    {
		XAttribute attribute = xml.Attribute("clipName");
		if (attribute != null)
		{
			// "-" becomes null, matching Serialize, which writes "-" for a null or empty clip
			// name.
			this.clipName = attribute.Value == "-" ? null : attribute.Value;
		}

		attribute = xml.Attribute("target");
		if (attribute != null)
		{
			// The target is stored as the enum's integer value, so "0" gives FieldBG.
			this.target = (Targets)int.Parse(attribute.Value);
		}

		attribute = xml.Attribute("wait");
		if (attribute != null)
		{
			// Any non-zero integer means wait, so "2" is read as true.
			this.wait = int.Parse(attribute.Value) != 0;
		}

	}

    public override void Serialize(XElement xml)
    {
		xml.Add(new XAttribute("clipName", (string.IsNullOrEmpty(this.clipName) ? "-" : this.clipName)));
		xml.Add(new XAttribute("target", (int)this.target));
		xml.Add(new XAttribute("wait", this.wait ? 1 : 0));
    }
}
