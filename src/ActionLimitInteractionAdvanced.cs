using UnityEngine;
using System.Collections;
using System.Xml.Linq;
using Yurowm.GameCore;

/// <summary>
/// ActionLimitInteraction that also tells which limit is active (activeLimitType) and can show a
/// SlotHighlight prefab, named by "highlight", over the slots left to touch.
/// </summary>
public class ActionLimitInteractionAdvanced : ActionLimitInteraction {

	public enum LimitTypes {
		NoActive,
		Slots
	}

	/// <summary>
	/// Slots while a step limits touches to its slots; NoActive otherwise.
	/// </summary>
	public static LimitTypes activeLimitType = LimitTypes.NoActive;

	/// <summary>A program start (PlayerLoop.Reset): no limit is active.</summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	static void ResetStatics() {
		activeLimitType = LimitTypes.NoActive;
	}

	public string highlight = string.Empty;

	public override IEnumerator Logic() {
		yield return base.Logic();
		activeLimitType = Slot.interactive == null ? LimitTypes.NoActive : LimitTypes.Slots;

		if (IsSkipped() || activeLimitType == LimitTypes.NoActive || string.IsNullOrEmpty(highlight))
			yield break;
		SlotHighlight handler = Content.Emit(Content.GetPrefab<SlotHighlight>(highlight));
		handler.transform.SetParent(MonoBehaviourAssistant<FieldAssistant>.main.sceneFolder);
		handler.StartCoroutine(handler.Show(slots));
	}

	public override void OnDialogueComplete() {
		base.OnDialogueComplete();
		activeLimitType = LimitTypes.NoActive;
	}

	public override void Deserialize(XElement xml) {
		base.Deserialize(xml);
		var hl = xml.Attribute("highlight");
		if (hl != null)
			highlight = hl.Value;
	}
}
