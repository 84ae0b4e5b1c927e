// Stand-in for the match-three kit's ScoreEffect: the score popup (here nothing is drawn).
using UnityEngine;

/// <summary>The popup of the points made at a place; the stand-in shows nothing.</summary>
public static class ScoreEffect {
    public static void ShowScore(Vector3 position, int score, ItemColor color, float size, string text) {
    }
}
