/*
 * Controls the ALVAVODialogue skip target. SkipOn sets the target to labelID and SkipOff clears
 * it. SkipIfNoLimitedInteraction jumps straight to the label when no interaction limit is active;
 * otherwise it only sets the skip target. Label does nothing in Logic, and any skip target is
 * cleared when the dialogue completes.
 */
using System;
using System.Collections;
using System.Xml.Linq;

public class ActionSkipButton
	: ActionInfo
{
	public enum Types
	{
		Label,
		SkipOn,
		SkipOff,
		SkipIfNoLimitedInteraction
	}

	public Types type;
	public string labelID;

	public override IEnumerator Logic()
	{
		if (IsSkipped()) { yield break; }

		if (this.type == Types.SkipOn)
		{
			if (this.dialogue is ALVAVODialogue)
			{
				((ALVAVODialogue)this.dialogue).SetSkipOn(this.labelID);
			}

		}
		else if (this.type == Types.SkipOff)
		{
			if (this.dialogue is ALVAVODialogue)
			{
				((ALVAVODialogue)this.dialogue).ClearSkip();
			}

		}
		else if (this.type == Types.SkipIfNoLimitedInteraction)
		{
			// activeLimitType is read through the class name, so this check uses shared state
			// rather than anything stored on this action.
			if (ActionLimitInteractionAdvanced.activeLimitType == ActionLimitInteractionAdvanced.LimitTypes.NoActive)
			{
				if (this.dialogue is ALVAVODialogue)
				{
					((ALVAVODialogue)this.dialogue).SkipTo(this.labelID);
				}
			}
			else
			{
				if (this.dialogue is ALVAVODialogue)
				{
					((ALVAVODialogue)this.dialogue).SetSkipOn(this.labelID);
				}
			}
		}

		yield break;
	}

    public override void OnDialogueCreated() 
	{
	}

	public override void OnDialogueComplete() 
	{
		if (this.dialogue is ALVAVODialogue)
		{
			((ALVAVODialogue)this.dialogue).ClearSkip();
		}
	}

	public override void Deserialize(XElement xml)
    {
		XAttribute attribute = xml.Attribute("type");
		if (attribute != null)
		{
			// The type is the enum's integer value, so "2" gives SkipOff.
			this.type = (Types)int.Parse(attribute.Value);
		}

        attribute = xml.Attribute("label");
        if (attribute != null)
        {
			// A missing attribute, an empty value and "-" all give null, so a null labelID written
			// as "-" reads back as null.
			this.labelID = string.IsNullOrEmpty(attribute.Value) ? null : attribute.Value == "-" ? null : attribute.Value;
        }
        else
        {
            this.labelID = null;
        }
    }

    public override void Serialize(XElement xml)
    {
        xml.Add(new XAttribute("type", (int)this.type));
        xml.Add(new XAttribute("label", (string.IsNullOrEmpty(this.labelID) ? "-" : this.labelID)));
    }
}
