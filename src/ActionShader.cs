/*
 * Turns the ALVAVODialogue shader on or off according to isOn when the action runs. When the
 * action is skipped, or when the dialogue completes, the shader is forced off instead. isOn is
 * stored as an "on" attribute holding 1 or 0.
 */
using System;
using System.Collections;
using System.Xml.Linq;

public class ActionShader
	: ActionInfo
{
	public bool isOn;

	public override IEnumerator Logic()
	{
		if (IsSkipped()) {

			if (this.dialogue is ALVAVODialogue)
			{
				((ALVAVODialogue)this.dialogue).SetShader(false);
			}

			yield break;
		}

		if (this.dialogue is ALVAVODialogue)
		{
			((ALVAVODialogue)this.dialogue).SetShader(this.isOn);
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
			((ALVAVODialogue)this.dialogue).SetShader(false);
		}
	}

	public override void Deserialize(XElement xml)
    {
		XAttribute attribute = xml.Attribute("on");
		if (attribute != null)
		{
			this.isOn = int.Parse(attribute.Value) != 0;
		}
    }

    public override void Serialize(XElement xml)
    {
		xml.Add(new XAttribute("on", (this.isOn ? 1 : 0)));
    }
}
