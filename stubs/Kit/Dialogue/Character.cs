// Stands in for the match-three kit's Character: a dialogue's speaker.
using UnityEngine;

/// <summary>A speaker of a dialogue; its current pose tells where speech bubbles point.</summary>
public class Character : MonoBehaviour {

    public CharacterPose currentPose;
}
