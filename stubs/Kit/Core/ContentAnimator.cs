// Stand-in for the kit's ContentAnimator: plays named clips for their length (time-based, nothing drawn).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Plays named clips; a clip "plays" for its length in scaled time. Unknown clips do not play.</summary>
public class ContentAnimator : MonoBehaviour {
    /// <summary>A named clip and its length in seconds.</summary>
    [System.Serializable]
    public class Clip {
        public string name;
        public float length;
    }

    public List<Clip> clips = new List<Clip>();

    string playing;
    float endTime;

    public void Play(string clip) {
        Clip c = clips.Find(x => x.name == clip);
        if (c == null) return;
        playing = clip;
        endTime = Time.time + c.length;
    }

    public IEnumerator PlayAndWait(string clip) {
        Play(clip);
        while (IsPlaying(clip))
            yield return 0;
    }

    public bool IsPlaying() {
        return playing != null && Time.time < endTime;
    }

    public bool IsPlaying(string clip) {
        return playing == clip && IsPlaying();
    }
}
