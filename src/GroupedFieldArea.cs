/*
 * Fits a full-screen background behind the play field to the camera, and sizes the field from a
 * rect. When the component is enabled, SetFieldBG picks a background prefab from the current level
 * rule, instantiates it and keeps only the width variant that suits the screen aspect; disabling
 * hides it. LateUpdate re-centres and rescales the container whenever the camera moves or zooms,
 * and SetDirty forces that on the next frame. RefreshContent toggles the object to repopulate the
 * field, while isRefreshingContent stops the toggle from rebuilding the background.
 */
using UnityEngine;
using Yurowm.GameCore;
using Union.Common;

public class GroupedFieldArea : FieldArea
{
  public Rect ScreenRect = new Rect();
  public GameObject FieldBGContainer;
  public float FieldBGHeight = 1200;
  public Vector3 FieldBGOffset = new Vector3(0, 0, 50);
  public float FieldBGBorder;
  public GameObject[] NormalBGs = new GameObject[]{};
  public GameObject MatchPairBG;
  public GameObject EvolveBG;
  public GameObject StoryBG;
  private float lastCameraOrthoSize = 0;
  private Vector3 lastCameraPos = Vector3.zero;


  private GameObject loadedBGObject;
  private bool isRefreshingContent = false;

  private void SetDirty()
  {
    this.lastCameraOrthoSize = -1; //As SetFieldBG() is called before enabling camera can be already has a size
  }
  private void UpdateFieldByCamera()
  {
    if(this.FieldBGContainer == null)
    {
      return;
    }
    float cameraOrthoSize = GameCamera.camera.orthographicSize;
    Vector3 cameraPos = GameCamera.camera.transform.position;
    if((cameraOrthoSize != this.lastCameraOrthoSize)||(cameraPos != this.lastCameraPos))
    {
      this.lastCameraOrthoSize = cameraOrthoSize;
      this.lastCameraPos = cameraPos;
      this.FieldBGContainer.transform.position = cameraPos + this.FieldBGOffset;
      // Makes FieldBGHeight units span the camera's visible height: an orthographic size of 6 with
      // a height of 1200 gives a scale of 12/1200 = 0.01.
      this.FieldBGContainer.transform.localScale = Vector3.one * (this.lastCameraOrthoSize * 2 / this.FieldBGHeight);
    }
  }
  public void RefreshContent(bool isSoftOnField)
  {
    bool lastIsRefreshingContent = this.isRefreshingContent;
    // This is true only when the object is already active, so the SetActive calls below skip
    // reloading the background through OnDisable and OnEnable. An inactive object leaves it false,
    // and its OnEnable loads the background. A soft refresh of an active object does no toggle,
    // and the previous flag is restored afterwards.
    this.isRefreshingContent = this.gameObject.activeSelf;
    if((!isSoftOnField)&&(this.isRefreshingContent))
    { 
      this.gameObject.SetActive(false); //repopulate field objects
    }
    this.gameObject.SetActive(true); //refresh the content (grouping view)
    this.isRefreshingContent = lastIsRefreshingContent;
  }
  private void SetFieldBG(bool isOn)
  {
    if(this.FieldBGContainer == null)
    {
      return;
    }
    bool isFieldBGActive = (isOn && this.gameObject.activeSelf && this.gameObject.activeInHierarchy);
    this.FieldBGContainer.gameObject.SetActive(isFieldBGActive);
    this.SetDirty();
    if(isFieldBGActive && !this.isRefreshingContent)
    {
      LevelDesign levelDesign = null;
      LevelRule levelRules = null;
      ALVAVOService.Instance.GetLevelRuleAndDesign(out levelDesign, out levelRules);
      GameObject targetBG = null;
      // A match-pair rule picks EvolveBG or MatchPairBG by its evolving state, and falls back to
      // whichever of the two is set.
      if(levelRules is MatchPairEvolveRule)
      {
        MatchPairEvolveRule levelMatchPairsRule = (MatchPairEvolveRule)levelRules;
        if(levelMatchPairsRule.IsEvolving)
        {
          targetBG = this.EvolveBG;
        }
        else
        {
          targetBG = this.MatchPairBG;
        }
        if(targetBG == null)
        {
          if(this.MatchPairBG != null)
          {
            targetBG = this.MatchPairBG;
          }
          else if(this.EvolveBG != null)
          {
            targetBG = this.EvolveBG;
          }
        }
      }
      // Story levels use the rule's own ContentBG, and StoryBG when that is null.
      if(levelRules is StoryRule)
      {
        targetBG = ((StoryRule)levelRules).ContentBG;
        if(targetBG == null)
        {
          targetBG = this.StoryBG;
        }
      }
      if(targetBG == null)
      {
        if(NormalBGs.Length > 0)
        {
          if(levelDesign != null)
          {
            // The level number picks a normal background in turn: with three entries, level 7 uses
            // index 1.
            targetBG = NormalBGs[levelDesign.number % NormalBGs.Length];
          }
          else
          {
            targetBG = ALVAVOService.RandomRange(NormalBGs);
          }
        }
      }
      if(targetBG != null)
      {
        this.FieldBGContainer.DestroyChildren();
        this.loadedBGObject = targetBG.Instantiate(FieldBGContainer.transform,false,false);
        GroupedFieldAreaBGVariation[] fieldAreaBGVariations = this.loadedBGObject.GetComponentsInChildren<GroupedFieldAreaBGVariation>(true);
        // This is the background width, in FieldBGHeight units, needed to cover the screen: a
        // height of 1200 on a 1920x1080 screen needs about 2133.
        float reverseScreenRatio = this.FieldBGHeight * Screen.width / Screen.height;
        GroupedFieldAreaBGVariation targetFieldAreaBGVariation = null;
        GroupedFieldAreaBGVariation maxFieldAreaBGVariation = null;
        for(int i = 0; i < fieldAreaBGVariations.Length; i++)
        {
          GroupedFieldAreaBGVariation fieldAreaBGVariation = fieldAreaBGVariations[i];
          if(maxFieldAreaBGVariation == null)
          {
            maxFieldAreaBGVariation = fieldAreaBGVariation;
          }
          else if(fieldAreaBGVariation.FieldBGWidthMax > maxFieldAreaBGVariation.FieldBGWidthMax)
          {
            maxFieldAreaBGVariation = fieldAreaBGVariation;
          }
          // Keeps the narrowest variant that is at least the needed width, taking the last one on
          // a tie, while maxFieldAreaBGVariation tracks the first widest as a fallback. With
          // variants of 1600, 2400 and 3000 and a need of 2133, the 2400 variant is chosen.
          if(fieldAreaBGVariation.FieldBGWidthMax < reverseScreenRatio)
          {
            continue;
          }
          if(targetFieldAreaBGVariation != null)
          {
            if(fieldAreaBGVariation.FieldBGWidthMax > targetFieldAreaBGVariation.FieldBGWidthMax)
            {
              continue;
            }
          }
          targetFieldAreaBGVariation = fieldAreaBGVariation;
        }
        if(targetFieldAreaBGVariation == null)
        {
          targetFieldAreaBGVariation = maxFieldAreaBGVariation;
        }
        // The chosen variant is activated and every other one is destroyed.
        for(int i = 0; i < fieldAreaBGVariations.Length; i++)
        {
          GroupedFieldAreaBGVariation fieldAreaBGVariation = fieldAreaBGVariations[i];
          if(targetFieldAreaBGVariation == fieldAreaBGVariation)
          {
            fieldAreaBGVariation.gameObject.SetActive(true);
            continue;
          }
          fieldAreaBGVariations[i] = fieldAreaBGVariation.Destroy();
        }
      }
    }
  }
  public override void UpdateParameters ()
  {
    if(!this.isLoaded)
    {
      this.OnLoading();
    }
    FieldArea.screen_size = this.ScreenRect.size;
    Vector2 screenCenter = this.ScreenRect.center;
    Vector3[] bounds = new Vector3[4];
    this.rect = transform.rect ();
    this.rect.GetWorldCorners (bounds);
    Vector2 bgBorders = new Vector2(this.FieldBGBorder, this.FieldBGBorder);
    // Field size is the span between opposite world corners minus FieldBGBorder on each side.
    // Corners (-5,-3) and (5,3) with a border of 0.5 give (9,5), and the position is the rect
    // centre relative to ScreenRect's centre.
    FieldArea.size = (Vector2)(bounds[2] - bounds[0]) - bgBorders * 2;
    Vector2 center = (Vector2)(bounds[2] + bounds[0]) / 2;
    FieldArea.position = center - screenCenter;
  }
  protected override void OnLoading()
  {
    base.OnLoading();
    // Clears the refresh flag and hides the background, so loading starts with no background
    // shown.
    this.isRefreshingContent = false;
    this.SetDirty();
    this.SetFieldBG(false);
  }
  public override void OnEnable ()
  {
    base.OnEnable ();
    this.SetFieldBG(true);
  }
  public void OnDisable()
  {
    SetFieldBG(false);
  }
  public void LateUpdate()
  {
    this.UpdateFieldByCamera();
  }
}
