// Stand-in for the match-three kit's SlotRenderer: draws an outline over a set of slots (here nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Outline over a set of slot positions; the stand-in draws nothing.</summary>
public class SlotRenderer : MonoBehaviour {
    public void Rebuild(List<int2> positions) {
    }
}
