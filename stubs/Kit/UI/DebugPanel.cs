// Stands in for the match-three kit's DebugPanel (as the studio extended it): lock, send-log and AI start.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tester's panel. The lock button toggles locked; the send-log button mails the tester log;
/// StartAI lets the first suitable AIPlayer play the current session.
/// </summary>
public class DebugPanel : MonoBehaviourAssistant<DebugPanel> {

    public bool locked = false;
    public Button sendLogButton;
    public Button lockButton;

    protected void Start() {
        if (lockButton)
            lockButton.onClick.AddListener(() => locked = !locked);
        if (sendLogButton)
            sendLogButton.onClick.AddListener(() => ALVAVOService.main.xTestSendLog());
    }

    /// <summary>
    /// Creates each AIPlayer subclass and runs the first one suitable for the playing session on
    /// the session's rule. False when none is.
    /// </summary>
    public bool StartAI() {
        SessionInfo session = SessionInfo.current;
        if (session == null || !session.isPlaying)
            return false;
        foreach (Type type in typeof(AIPlayer).Assembly.GetTypes()) {
            if (type.IsAbstract || !type.IsSubclassOf(typeof(AIPlayer)))
                continue;
            AIPlayer player = (AIPlayer) Activator.CreateInstance(type);
            if (!player.IsSuitableFor(session))
                continue;
            session.rule.StartCoroutine(player.Work(session));
            return true;
        }
        return false;
    }
}
