// Stand-in for the match-three kit's ScoreEffect: the score popup (a plain holder here, nothing drawn).
using System.Collections;
using UnityEngine;

/// <summary>A score popup that stays for a second where the points were made.</summary>
public class ScoreEffect : MonoBehaviour {
    public int score;
    public ItemColor color;
    public float size;
    public string text;

    public static void ShowScore(Vector3 position, int score, ItemColor color, float size, string text) {
        ScoreEffect effect = new GameObject("ScoreEffect").AddComponent<ScoreEffect>();
        effect.transform.position = position;
        effect.score = score;
        effect.color = color;
        effect.size = size;
        effect.text = text;
        effect.StartCoroutine(effect.Living());
    }

    IEnumerator Living() {
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}
