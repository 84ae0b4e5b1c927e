// Stand-in for the match-three kit's CollectionEffect: shows a collected goal target for a moment.
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shown where a goal target was collected, with the target's look; gone after a second. The
/// registered prefab whose class name, less "CollectionEffect", begins the content's class name
/// the longest way is used (EvolveChipCollectionEffect for an EvolveChip), else the first one.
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
        string type = content.GetType().Name;
        CollectionEffect prefab = Content.GetPrefabs<CollectionEffect>().OrderByDescending(e => {
            string kind = e.GetType().Name.Replace("CollectionEffect", "");
            return kind.Length > 0 && type.StartsWith(kind) ? kind.Length : 0;
        }).FirstOrDefault();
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
