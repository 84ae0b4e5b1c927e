// Stand-in for the match-three kit's CollectionEffect: shows a collected goal target for a moment.
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shown where a goal target was collected, with the target's look; gone after a second. The
/// first CollectionEffect prefab registered in Content is used.
/// </summary>
public class CollectionEffect : MonoBehaviour {
    public SpriteRenderer icon;
    public SpriteRenderer iconReal;

    /// <summary>Takes the item's look: its sprite into icon.</summary>
    public virtual void SetItem(ISlotContent item, ItemColor color = ItemColor.Unknown) {
        SpriteRenderer source = item.GetComponentInChildren<SpriteRenderer>();
        if (icon && source) icon.sprite = source.sprite;
    }

    /// <summary>Emits the effect for a collected content, if the scene has one.</summary>
    internal static void Show(ISlotContent content, ItemColor color) {
        CollectionEffect prefab = Content.GetPrefabs<CollectionEffect>().FirstOrDefault();
        if (!prefab) return;
        CollectionEffect effect = Content.Emit(prefab);
        effect.transform.position = content.transform.position;
        effect.SetItem(content, color);
        effect.StartCoroutine(effect.Living());
    }

    IEnumerator Living() {
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}
