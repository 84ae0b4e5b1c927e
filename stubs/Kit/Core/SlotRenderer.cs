// Stand-in for the match-three kit's SlotRenderer: draws an outline over a set of slots (here it only keeps the set).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Outline over a set of slot positions; the stand-in keeps the positions and draws nothing.</summary>
public class SlotRenderer : MonoBehaviour {
    internal List<int2> positions = new List<int2>();

    public void Rebuild(List<int2> positions) {
        this.positions = new List<int2>(positions);
    }
}
