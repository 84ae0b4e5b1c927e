using UnityEngine;

using Union.Common;
using Union.Visuals;

/// <summary>
/// A lighning element is a sprite that is override by an area lit differently than the normal one.
/// </summary>
public class HalloLevelElement : MonoBehaviour, IMapLighting
{
    public Vector2 GetLightingCenter()
    {
        return (Vector2)this.transform.position;
    }

    /// <summary>
    /// The layers are built lazily on the first lighting update; later calls only recolour and move
    /// the lighting layer.
    /// </summary>
    public void UpdateLighting(HalloLevelMapDisplayer displayer)
    {
        if (this.baseLayer == null)
        {
            this.baseLayer = LoadableComponent.LoadComponent<AnySprite>(this);

            if (this.baseLayer == null)
            {
                return;
            }

            // Detaches from the old lighting layer.

            if (this.isLightingLayerCopied)
            {
                // A copied layer from an earlier setup is destroyed before a new one is looked up,
                // so copies do not pile up.
                this.lightingLayer = Union.Common.Toolkit.Destroy<AnySprite>(this.lightingLayer);
                this.isLightingLayerCopied = false;
            }

            // --------------------------------------------

            // Colorizes the base layer with the normal (no lighting) color
            if (!this.IsBaseLayerColored)
            {
                this.baseLayer.Color = displayer.LightingNormalColor;
            }

            // --------------------------------------------

            // Finds the lighting layer

            this.lightingLayer = Union.Common.Toolkit.GetDirectChild<AnySprite>(this.baseLayer);

            if (this.lightingLayer == null)
            {
                // Instantiate a new lighting layer from the base layer.

                this.lightingLayer = Union.Common.Toolkit.Instantiate<AnySprite>(this.baseLayer, this.baseLayer.transform, false);

                // Removes the HalloLevelElement component from the lighting layer to remove the recursion.

                HalloLevelElement el = this.lightingLayer.GetComponent<HalloLevelElement>();

                if (el != null)
                {
                    // The copy keeps every component of the base, so without this removal it would
                    // light itself and copy again.
                    Union.Common.Toolkit.DestroyComponent<HalloLevelElement>(el);
                }

                this.isLightingLayerCopied = true;
            }

            // --------------------------------------------

            // Normalizes the settings.

            if (this.lightingLayer != null)
            {
                // Sorting order

                this.lightingLayer.SpriteRenderer.sortingOrder = this.baseLayer.SpriteRenderer.sortingOrder + displayer.LightingSortingOrderOffset;

                // Position: Aligns with the baseLayer

                this.lightingLayer.transform.localPosition = Vector3.zero;
                this.lightingLayer.transform.localRotation = Quaternion.identity;
                this.lightingLayer.transform.localScale = Vector3.one;
            }
        }

        if (this.lightingLayer != null)
        {
            this.lightingLayer.Color = displayer.LightingColor;
        }

        Vector2 dir = displayer.GetLightingDirection(this);
        float distRatio = displayer.GetLightingDistanceRatio(this);
        HalloLevelMapLightingModel model = displayer.GetModel(this.ModelName.ToString());

        if (model == null)
        {
            // Fast quit
            return;
        }

        if (this.lightingLayer != null)
        {
            // Move the lighting layer

            this.lightingLayer.LocalTransparency = 1f - displayer.GetRangedValue(model.TransparencyRangeToLightDistance, distRatio, model.TransparencyValueRange);

            // Dividing by the base layer's y scale makes the move a fixed world distance, since
            // the copy sits in the base layer's scaled local space; a zero scale would give
            // infinity.
            float moveDist = displayer.GetRangedValue(model.DistanceRangeToLightDistance, distRatio, model.DistanceValueRange) / this.baseLayer.transform.localScale.y;

            Vector2 move = dir * moveDist;

            if (model.MoveY != 0)
            {
                // MoveY adds a vertical shift proportional to the move length, e.g. MoveY 0.5 with
                // moveDist 0.4 adds 0.2 upward.
                move.y += model.MoveY * Mathf.Abs(moveDist);
            }

            // A mirrored base layer flips local x, so x is negated to keep the shift pointing
            // toward the light.
            if (this.baseLayer.transform.localScale.x < 0)
            {
                move.x *= -1;
            }

            // The small z offset keeps the lighting layer slightly apart in depth from the base
            // layer.
            this.lightingLayer.transform.localPosition = new Vector3(move.x, move.y, 0.01f);
        }
    }

    // Method calls

    private void Start()
    {
    }

    // Variables

    public HalloLevelMapLightingModel.ModelNames ModelName = HalloLevelMapLightingModel.ModelNames.Default;
    public bool IsBaseLayerColored; // If the base layer is colored then the lighting updater doesn't change the color. This is because the lighting may overlap somewhere else

    /// <summary>
    /// The base layer might be a single sprite or a group of sprites
    /// </summary>
    private AnySprite baseLayer = null;

    private AnySprite lightingLayer = null;
    private bool isLightingLayerCopied = false;
}
