/*
 * Builds a level button's pumpkin visuals and drives them from the map's light. Initialize runs
 * the base setup and then LoadPumpkin. LoadPumpkin keeps one face sprite chosen by level number,
 * destroys the other faces and caches the left and right light sprites. The map displayer later
 * calls UpdateLighting, which tints both lights, fades them by distance to the light centre,
 * splits their opacity by the light's horizontal direction and scales the sparkle particle rate.
 * Lighting only reaches the light sprites that LoadPumpkin found.
 */
using UnityEngine;

using Union.Common;
using Union.Visuals;

/// <summary>
/// This kind of button is suitable for a horizontal world.
/// </summary>
public class HalloLevelButton : HorizontalLevelButton, IMapLighting
{
    // Inherited methods

    public new HalloLevelMapDisplayer Displayer
    {
        get
        {
            // The cast throws InvalidCastException when the base displayer is some other type; a
            // null base displayer passes through as null.
            return (HalloLevelMapDisplayer)base.Displayer;
        }
    }

    // Methods

    private void LoadPumpkin()
    {
        this.root = LoadableComponent.LoadComponent<AnySprite>(this);

        // Without a displayer there are no face indices to read, and returning here also skips the
        // light lookup, so lightN and lightP stay null and UpdateLighting leaves them alone.
        if (this.Displayer == null)
        {
            return;
        }

        // The do/while(false) lets each failed check break out to the light lookup below instead
        // of returning.
        do
        {
            AnySprite face = Toolkit.FindChild<AnySprite>(this.root.transform, "face", true, false);

            if (face == null)
            {
                break;
            }

            if (this.Displayer.FaceIndices.Length <= 0)
            {
                break;
            }

            // The level wraps over the index list: with FaceIndices {3, 7} and level 5, 5 % 2 = 1
            // picks 7, so the child named "7" is kept.
            int realFaceIndex = this.Displayer.FaceIndices[this.level % this.Displayer.FaceIndices.Length];

            this.face = Toolkit.FindChild<AnySprite>(face.transform, "" + realFaceIndex, true, false);

            if (this.face == null)
            {
                break;
            }

            AnySprite[] faces = Toolkit.GetDirectChildren<AnySprite>(face.transform, true, false);

            foreach (AnySprite item in faces)
            {
                if (item != this.face)
                {
                    // Destroys the current sprite if it is not the one that is used.
                    Toolkit.Destroy<AnySprite>(item);
                }
            }
        }
        while (false);

        this.lightN = Toolkit.FindChild<AnySprite>(this.root.transform, "light-left", true, false);
        this.lightP = Toolkit.FindChild<AnySprite>(this.root.transform, "light-right", true, false);
    }

    public Vector2 GetLightingCenter()
    {
        return this.transform.position;
    }

    public void UpdateLighting(HalloLevelMapDisplayer displayer)
    {
        // Updates the color for both sides of the lighting sprite.

        if (this.lightN != null)
        {
            this.lightN.Color = displayer.LightingColor;
        }

        if (this.lightP != null)
        {
            this.lightP.Color = displayer.LightingColor;
        }

        Vector2 dir = displayer.GetLightingDirection(this);
        float distRatio = displayer.GetLightingDistanceRatio(this);
        // The model is looked up by the enum's name, e.g. "LevelButton"; with no matching model
        // the lights keep their new colour, but their transparency and the sparkles are not
        // updated.
        HalloLevelMapLightingModel model = displayer.GetModel(this.ModelName.ToString());

        if (model == null)
        {
            // Fast quit
            return;
        }

        // --------------------------------------------

        // Updates transparency
        float baseTransparency = 1f - displayer.GetRangedValue(model.TransparencyRangeToLightDistance, distRatio, model.TransparencyValueRange);

        // --------------------------------------------

        // Updates sides

        float normalTransparency = baseTransparency * displayer.GetRangedValue(model.SideRangeToLightNormalX, -dir.x, model.SideTransparencyValueRange);
        // Left and right use opposite signs of dir.x: with the light due right (dir.x = 1) and
        // default ranges, the right light gets the full side value 1 and the left gets 0.
        float positiveTransparency = baseTransparency * displayer.GetRangedValue(model.SideRangeToLightNormalX, dir.x, model.SideTransparencyValueRange);

        if (this.lightN != null)
        {
            this.lightN.LocalTransparency = normalTransparency;
        }

        if (this.lightP != null)
        {
            this.lightP.LocalTransparency = positiveTransparency;
        }

        // --------------------------------------------

        // Sparkling

        if (this.SparklingPx != null)
        {
            if (Dialogue.IsShowing)
            {
                this.SparklingPx.Stop();
            }
            else
            {
                // Play is only called when not already emitting, so calling this on every refresh
                // doesn't restart the effect.
                if (!this.SparklingPx.isEmitting)
                {
                    this.SparklingPx.Play();
                }
            }

            // SparklingDistanceMin is below SparklingDistanceMax by default (0.5 vs 0.75), so the
            // ratio runs from 0 at the near end to 1 at the far end; equal values would divide by
            // zero.
            float ratio = (Mathf.Clamp(distRatio, this.SparklingDistanceMin, this.SparklingDistanceMax) - this.SparklingDistanceMin) / (this.SparklingDistanceMax - this.SparklingDistanceMin);

            // Maps the ratio inversely onto emission: ratio 0 gives SparklingEmitMax and 1 gives
            // SparklingEmitMin. For example, distRatio 0.625 gives ratio 0.5, so 0.5 * (10 - 250)
            // + 250 = 130 particles per second.
            ratio = (ratio * (this.SparklingEmitMin - this.SparklingEmitMax)) + this.SparklingEmitMax;

            ParticleSystem.EmissionModule emission = this.SparklingPx.emission;

            emission.rateOverTime = new ParticleSystem.MinMaxCurve(ratio);
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        this.LoadPumpkin();
    }

    // Variables

    public ParticleSystem SparklingPx;

    public HalloLevelMapLightingModel.ModelNames ModelName = HalloLevelMapLightingModel.ModelNames.LevelButton;

    public float SparklingEmitMax = 250;
    public float SparklingEmitMin = 10;
    public float SparklingDistanceMin = 0.5f;
    public float SparklingDistanceMax = 0.75f;

    private AnySprite root = null;
    private AnySprite face = null;

    private AnySprite lightN = null;
    private AnySprite lightP = null;
}
