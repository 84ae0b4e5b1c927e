using UnityEngine;
using System.Collections.Generic;

using Union.Common;
using Union.Visuals;

using TMPro;

/// <summary>
/// Displays the map.
/// </summary>
public class HalloLevelMapDisplayer : HorizontalLevelMapDisplayer
{
    // Inherited methods

    protected override void Awake()
    {
        base.Awake();

        this.LoadIt();
        this.LoadLighting();
    }

    protected override void Move(Vector2 delta, bool absolute = false)
    {
        base.Move(delta, absolute);

        if (absolute)
        {
            // An absolute move is converted to a screen delta so the zero check below compares
            // like with like.
            delta = this.WorldToScreenDelta(delta);
        }

        // Lighting depends only on the camera position, so a zero move skips the refresh over
        // every element.
        if (delta == Vector2.zero)
        {
            return;
        }

        this.RefreshLighting();
    }

    protected override void UpdateWaypoints()
    {
        base.UpdateWaypoints();

        this.RefreshTextOnCenteredLevel();
        this.RefreshLighting();
    }

    protected override void UpdateMap()
    {
        base.UpdateMap();

        this.RefreshTextOnCenteredLevel();
        this.RefreshLighting();
    }

    public override void Update()
    {
        base.Update();

        this.UpdateTextOnCenteredLevel();

        // If the dialog ends, then the map must be updated, because this displayer isn't disabled when the dialog is on.
        bool wasDialogueShowing = this.isDialogueShowing;

        this.isDialogueShowing = Dialogue.IsShowing;

        // The map is refreshed when the dialogue opens and when it closes, which restarts or stops
        // the sparkles.
        if (wasDialogueShowing != this.isDialogueShowing)
        {
            this.UpdateMap();
        }
    }

    // Methods

    private void LoadIt()
    {
        this.centeredLevelTextTransparency = 0;
        this.centeredLevelTextAppearingTimer = 0;

        this.RefreshTextOnCenteredLevel();
    }

    private void UpdateTextOnCenteredLevel()
    {
        // Searches an active level

        HorizontalLevelButton centeredLevel = null;

        foreach (KeyValuePair<int, MapLocation> kvp in this.locationsList)
        {
            if (!(kvp.Value is HalloMapLocation))
            {
                continue;
            }

            HalloMapLocation halloLocation = (HalloMapLocation)kvp.Value;

            foreach (HorizontalLevelButton btn in halloLocation.GetRealLevelButtons())
            {
                // The last centred button found wins if several report as centred.
                if (this.IsLevelCentre(btn))
                {
                    centeredLevel = btn;
                }
            }
        }

        // Updates the transparency of the sprite

        if ((centeredLevel != null) && (!HorizontalLevelMapDisplayer.IsPlayingAnimations))
        {
            // Shows the text.

            if (this.centeredLevelTextTransparency == 0 && this.centeredLevelTextAppearingTimer < 3f)
            {
                // Fully transparent and the delay hasn't gone yet
                this.centeredLevelTextAppearingTimer += Time.deltaTime;
            }
            else
            {
                this.centeredLevelTextTransparency += Time.deltaTime / 1f;

                if (this.centeredLevelTextTransparency > 1)
                {
                    this.centeredLevelTextTransparency = 1;
                }
            }
        }
        else
        {
            // Hides the text.

            this.centeredLevelTextTransparency -= Time.deltaTime / 0.25f;

            if (this.centeredLevelTextTransparency < 0)
            {
                this.centeredLevelTextTransparency = 0;
                this.centeredLevelTextAppearingTimer = 0;
            }
        }

        this.RefreshTextOnCenteredLevel();
    }

    private void RefreshTextOnCenteredLevel()
    {
        // Overrides the alpha channel.

        if (this.ClickOnCenteredLevel != null)
        {
            // The click hint and tap hint are toggled separately, so a platform reporting both
            // shows both.
            if (!ALVAVOService.CurrentPlatform.IsClicking)
            {
                // Disables if the platform is not PC-ish.
                this.ClickOnCenteredLevel.gameObject.SetActive(false);
            }
            else
            {
                this.ClickOnCenteredLevel.gameObject.SetActive(true);

                Color color = this.ClickOnCenteredLevel.color;

                color.a = this.centeredLevelTextTransparency;

                this.ClickOnCenteredLevel.color = color;
            }
        }

        if (this.TapOnCenteredLevel != null)
        {
            if (!ALVAVOService.CurrentPlatform.IsTapping)
            {
                // Disables if the platform is not mobile-ish.
                this.TapOnCenteredLevel.gameObject.SetActive(false);
            }
            else
            {
                this.TapOnCenteredLevel.gameObject.SetActive(true);

                Color color = this.TapOnCenteredLevel.color;

                color.a = this.centeredLevelTextTransparency;

                this.TapOnCenteredLevel.color = color;
            }
        }
    }

    private void LoadLighting()
    {
        this.modelsByName.Clear();

        foreach (HalloLevelMapLightingModel model in this.LightingModels)
        {
            if (string.IsNullOrEmpty(model.Name))
            {
                continue;
            }

            // A later model with the same name replaces an earlier one; unnamed models are skipped
            // and can never be found.
            this.modelsByName[model.Name] = model;
        }
    }

    public HalloLevelMapLightingModel GetModel(string modelName)
    {
        if (string.IsNullOrEmpty(modelName))
        {
            return null;
        }

        HalloLevelMapLightingModel result;

        if (this.modelsByName.TryGetValue(modelName, out result))
        {
            return result;
        }

        return null;
    }

    public void RefreshLighting()
    {
        List<IMapLighting> temp = new List<IMapLighting>();

        foreach (KeyValuePair<int, MapLocation> kvp in this.locationsList)
        {
            if (!(kvp.Value is HalloMapLocation))
            {
                continue;
            }

            HalloMapLocation halloLocation = (HalloMapLocation)kvp.Value;

            // The same list is passed through every location so all elements gather into one list.
            temp = halloLocation.CollectLightingElements(temp);
        }

        if (temp.Count <= 0)
        {
            return;
        }

        foreach (IMapLighting item in temp)
        {
            item.UpdateLighting(this);
        }
    }

    public Vector2 GetLightCenter()
    {
        // "this.transform.position" describes the leftbottom corner of the camera. "this.LightingCenter" is a relative position from the "center" of the screen.
        Vector3 center = this.mapCamera != null ? this.mapCamera.transform.position : this.transform.position;

        return (Vector2)(center + this.LightingCenter);
    }

    public Vector2 GetLightingDirection(IMapLighting lightingElement)
    {
        // Edge cases

        if (lightingElement == null)
        {
            // A null element or one sitting on the light centre gets straight up as direction,
            // avoiding a zero-length normalise.
            return Vector2.up;
        }

        // "this.transform.position" describes the leftbottom corner of the camera. "this.LightingCenter" is a relative position from the "center" of the screen.        
        Vector2 lightingRay = this.GetLightCenter() - lightingElement.GetLightingCenter();

        if (lightingRay.magnitude <= 0.001f)
        {
            return Vector2.up;
        }

        return lightingRay.normalized;
    }

    /// <summary>
    /// If the lighting element is represented by a distant point from the light source then it returns 1, otherwise a lower values.
    /// </summary>
    /// <param name="lightingElement"></param>
    /// <returns></returns>
    public float GetLightingDistanceRatio(IMapLighting lightingElement)
    {
        if (lightingElement == null)
        {
            return 0;
        }

        // "this.transform.position" describes the leftbottom corner of the camera. "this.LightingCenter" is a relative position from the "center" of the screen.        
        Vector2 lightingRay = this.GetLightCenter() - lightingElement.GetLightingCenter();
        float magnitude = lightingRay.magnitude;

        // Clamps the distance into 0...1 over LightingDistanceRatioRange, e.g. with the default
        // 0.5...6 a distance of 3.25 gives 0.5.
        if (magnitude <= this.LightingDistanceRatioRange.Min)
        {
            return 0;
        }

        if (magnitude >= this.LightingDistanceRatioRange.Max)
        {
            return 1;
        }

        return (magnitude - this.LightingDistanceRatioRange.Min) / (this.LightingDistanceRatioRange.Max - this.LightingDistanceRatioRange.Min);
    }

    /// <summary>
    /// Converts a ratio value to a total ranged value depending on the given MinMaxRanges.
    /// </summary>
    /// <param name="ratioRange"></param>
    /// <param name="ratio"></param>
    /// <param name="valueRange"></param>
    /// <returns></returns>
    public float GetRangedValue(MinMaxRange ratioRange, float ratio, MinMaxRange valueRange)
    {
        // Edge cases

        if (valueRange == null)
        {
            return 0;
        }

        // With no ratio range the value range centre is used as a neutral value.
        if (ratioRange == null)
        {
            return valueRange.Center;
        }

        // --------------------------------------------

        float ratioRangeRatio;

        // Fits in the ratio between 0...1 first

        if (ratio <= ratioRange.Min)
        {
            ratioRangeRatio = 0;
        }
        else if (ratio >= ratioRange.Max)
        {
            ratioRangeRatio = 1;
        }
        else
        {
            ratioRangeRatio = (ratio - ratioRange.Min) / (ratioRange.Max - ratioRange.Min);
        }

        // Checks the edge cases: Min == Max but the results must be between 0...1 (where 0 is at the Min position) 

        if (ratioRangeRatio <= 0)
        {
            return valueRange.Min;
        }

        if (ratioRangeRatio >= 1)
        {
            return valueRange.Max;
        }

        // --------------------------------------------

        // Converts to the custom value ranges.

        return (ratioRangeRatio * (valueRange.Max - valueRange.Min)) + valueRange.Min;
    }

    // Variables

    public int[] FaceIndices = new int[0];

    public TextMeshProUGUI ClickOnCenteredLevel;
    public TextMeshProUGUI TapOnCenteredLevel;

    public Vector3 LightingCenter = Vector3.zero;
    public HalloLevelMapLightingModel[] LightingModels = new HalloLevelMapLightingModel[0];
    public Color LightingNormalColor = Color.black;
    public Color LightingColor = Color.white;
    /// <summary>
    /// Negative by default, so the lighting copy draws behind its base layer.
    /// </summary>
    public int LightingSortingOrderOffset = -1;

    [MinMaxRangeAttribute(0, 15)]
    public MinMaxRange LightingDistanceRatioRange = new MinMaxRange(0.5f, 6);

    private float centeredLevelTextTransparency = 0;
    private float centeredLevelTextAppearingTimer = 0;

    private bool isDialogueShowing = false;

    private Dictionary<string, HalloLevelMapLightingModel> modelsByName = new Dictionary<string, HalloLevelMapLightingModel>();
}
