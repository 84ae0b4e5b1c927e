// Stands in for the match-three kit's ILevelExtension: an extension prefab a level design carries (dialogues).
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// An extension of a level design, emitted from its prefab. In a level file each extension is an
/// element naming its Content prefab and holding the extension's own data; a dialogue holds its
/// actions, each element named by the action's class:
/// <code>
/// &lt;extension prefab="TutorialDialogue"&gt;
///   &lt;ActionLimitInteraction slots="2,3;3,3"/&gt;
///   &lt;ActionSay character="Witch" text="Swap these two!"/&gt;
///   &lt;ActionWaitNextMove/&gt;
/// &lt;/extension&gt;
/// </code>
/// </summary>
public abstract class ILevelExtension : MonoBehaviour {

    /// <summary>One extension of a design (LevelDesign reads it): its prefab and its XML element.</summary>
    public class LevelExtensionInfo {
        public ILevelExtension prefab;
        public XElement xml;
    }

    /// <summary>
    /// Emits the extensions of a session's design once its field is built: each dialogue that is
    /// showable starts showing and is marked played for the level. Map dialogues belong to the map.
    /// </summary>
    public static void EmitForSession(SessionInfo session) {
        foreach (LevelExtensionInfo info in session.design.extensions) {
            if (info.prefab is MapDialogue)
                continue;
            Dialogue dialogue = (Dialogue) Content.Emit(info.prefab);
            dialogue.transform.SetParent(FieldAssistant.main.sceneFolder);
            dialogue.Setup(info);
            if (!dialogue.IsShowable()) {
                Destroy(dialogue.gameObject);
                continue;
            }
            CurrentUser.main.UpdateLevelStatistic(session.level, s => s.levelDialogIsPlayed = true);
            dialogue.StartCoroutine(dialogue.Showing());
        }
    }
}
