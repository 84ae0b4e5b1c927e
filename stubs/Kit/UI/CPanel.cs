// Stands in for the match-three kit's CPanel: a UI page or panel shown and hidden with its Show/Hide clips.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A UI panel. SetVisible activates it and plays its "Show" clip, or plays "Hide" and deactivates
/// it; the clips come from a ContentAnimator on the same object (none: the change is immediate).
/// </summary>
public class CPanel : MonoBehaviour {

    static HashSet<CPanel> playingPanels = new HashSet<CPanel>();

    /// <summary>A program start (PlayerLoop.Reset): no panel plays.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        playingPanels.Clear();
    }

    /// <summary>Number of panels playing a show or hide clip right now.</summary>
    public static int uiAnimation {
        get {
            playingPanels.RemoveWhere(p => !p);
            return playingPanels.Count;
        }
    }

    /// <summary>A frozen panel takes no input (the UI autoplayer passes over it).</summary>
    public bool freez = false;

    bool playing = false;

    /// <summary>True while the panel plays its show or hide clip.</summary>
    public bool isPlaying {
        get { return playing; }
    }

    public void SetVisible(bool visible, bool immediate = false) {
        if (playing) {
            StopAllCoroutines();
            SetPlaying(false);
        }
        if (visible)
            gameObject.SetActive(true);
        ContentAnimator animator = GetComponent<ContentAnimator>();
        if (immediate || !animator || !gameObject.activeInHierarchy) {
            gameObject.SetActive(visible);
            return;
        }
        StartCoroutine(Playing(animator, visible));
    }

    IEnumerator Playing(ContentAnimator animator, bool visible) {
        SetPlaying(true);
        yield return animator.PlayAndWait(visible ? "Show" : "Hide");
        SetPlaying(false);
        if (!visible)
            gameObject.SetActive(false);
    }

    void SetPlaying(bool value) {
        if (playing == value)
            return;
        playing = value;
        if (value)
            playingPanels.Add(this);
        else
            playingPanels.Remove(this);
    }

    protected void OnDisable() {
        // A clip cut off by deactivation no longer counts as playing.
        SetPlaying(false);
    }
}
