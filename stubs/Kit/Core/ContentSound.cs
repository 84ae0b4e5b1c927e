// Stand-in for the kit's ContentSound: plays named sounds of a content (here nothing is heard).
using UnityEngine;

/// <summary>Sound player of a content. The stand-in plays nothing.</summary>
public class ContentSound : MonoBehaviour {
    /// <summary>Plays the named sound: nothing is heard in the stand-in.</summary>
    public void Play(string clip) {
    }
}
