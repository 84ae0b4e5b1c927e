// Stands in for the match-three kit's character pose: one pose of a Character.
using UnityEngine;

/// <summary>A pose of a Character with the point its speech bubbles connect to.</summary>
public class CharacterPose : MonoBehaviour {

    public Transform bubbleConnector;
}
