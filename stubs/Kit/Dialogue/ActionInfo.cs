// Stands in for the match-three kit's ActionInfo: one step of a dialogue.
using System.Collections;
using System.Xml.Linq;

/// <summary>
/// One step of a dialogue, read from an XML element named by its class. The dialogue runs each
/// step's Logic in order; a skipped step does its short form.
/// </summary>
public abstract class ActionInfo {

    public Dialogue dialogue;

    /// <summary>True while the dialogue is being skipped.</summary>
    public bool IsSkipped() {
        return dialogue != null ? dialogue.IsSkipping() : Dialogue.IsSkipped;
    }

    public abstract IEnumerator Logic();

    /// <summary>Writes the step into its element; nothing calls it at run time.</summary>
    public virtual void Serialize(XElement xml) {
    }

    public abstract void Deserialize(XElement xml);

    /// <summary>Called for every step once the dialogue has read its steps.</summary>
    public virtual void OnDialogueCreated() {
    }

    /// <summary>Called for every step when the dialogue starts showing.</summary>
    public virtual void OnDialogueStart() {
    }

    /// <summary>Called for every step when the dialogue has shown its last step.</summary>
    public virtual void OnDialogueComplete() {
    }

    /// <summary>A short description for lists of steps; none by default.</summary>
    public virtual string GetDetails() {
        return string.Empty;
    }
}
