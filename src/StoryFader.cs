using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class StoryFader : MonoBehaviour 
{
    // fade layer
    public Image FaderLayer;
    // fade timers
    public float FaderOnTime = 1.0f;
    public float FaderOffTime = 0.5f;

	/// <summary>
	/// The full fade reaches only this alpha, e.g. 0.4 leaves the screen 60% visible.
	/// </summary>
	public float FaderTransparencyMax = 0.4f;

    // internal fade/fade variables
    float FaderTransparency;

    public bool IsFaderOn { get; private set; }

    public bool IsFaderPaused { set; get; }

    private void LoadFader()
    {
        IsFaderOn = false;
        FaderTransparency = 0f;

        IsFaderPaused = false;

        // turn the off to save performance
        if (FaderLayer != null)
            FaderLayer.gameObject.SetActive(false);
    }

    public void SetFader(bool isOn)
    {
        if (IsFaderOn == isOn)
            return;

        IsFaderOn = isOn;
    }

    private void UpdateFader()
    {
        if (FaderLayer == null)
            return;

        var stored = FaderTransparency;

        // adjust the transparency
        if (IsFaderOn)
        {
            if (FaderTransparency < 1.0f)
            {
                // Step is frame time over duration, e.g. at 60 fps and FaderOnTime 1 it rises
                // about 0.0167 per frame. A zero FaderOnTime divides by zero.
                FaderTransparency += Time.deltaTime / FaderOnTime;
                if (FaderTransparency > 1f)
                    FaderTransparency = 1f;
            }
        }
        else
        {
            if (FaderTransparency > 0)
            {
                FaderTransparency -= Time.deltaTime / FaderOffTime;
                if (FaderTransparency < 0)
                    FaderTransparency = 0f;
            }
        }

        // don't process any change if no value goes was modified
        if (stored == FaderTransparency)
            return;

        // turn off the whole layer if not necessary
        if (FaderTransparency <= 0f)
            FaderLayer.gameObject.SetActive(false);
        else
        {
            // modify alpha only
            FaderLayer.color = new Color(FaderLayer.color.r, FaderLayer.color.g, FaderLayer.color.b, FaderTransparency * FaderTransparencyMax);

            // turn the layer back on
            FaderLayer.gameObject.SetActive(true);
        }
    }

	public bool IsKilledAfterAutoFadedIN = true;

	// call to fade the screen and also request session loading
	// use this in your FRONT PAGE if you're using advanced FX in the front page
	public void StartFaderForSessionLoading(int levelIndex = -1, float waitTimeBeforeFadingOut = 1, float waitTimeForFaded = 0)
	{
		StartCoroutine(RoutineFaderForSessionLoading(levelIndex, waitTimeBeforeFadingOut, waitTimeForFaded));
	}

	// called to trigger the fader and also load session
	IEnumerator RoutineFaderForSessionLoading(int levelIndex = -1, float waitTimeBeforeFadingOut = 1, float waitTimeForFaded = 0)
	{
		// At least 0.1 s passes before fading starts, even if a smaller or negative wait is
		// passed.
		if (waitTimeBeforeFadingOut < 0.1f) waitTimeBeforeFadingOut = 0.1f;
		yield return new WaitForSeconds(waitTimeBeforeFadingOut);	// wait a while for the users to see the page

		// Reparents under the first UI module so the fader stays alive and on screen while the
		// level loads.
		transform.SetParent(MonoBehaviourAssistant<UIAssistant>.main.UImodules[0].transform);

		// anchor for full screen
		var rt = GetComponent<RectTransform>();
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		// Zero anchors to one plus zero size stretches the layer over the whole parent.
		rt.sizeDelta = Vector2.zero;

		// darken the screen
		SetFader(true);

		// wait until the fade in ok
		yield return new WaitForSeconds(FaderOnTime + waitTimeForFaded);		// some delay

		// the DYNAMIC levels for multi-sets of levels could have not been loaded and initialized
		LevelAssistant.SelectDesignWithLoadOnly(levelIndex);

		// LevelSelected.selected could have been set and handled directly
		if (LevelDesign.selected == null)
			LevelDesign.selected = LevelAssistant.SelectDesignWithLoadOnly(levelIndex);

		// start the session to play the level
		MonoBehaviourAssistant<SessionAssistant>.main.StartSession(LevelDesign.selected);

		// polling until no longer waiting for the loading
		for (;;)
		{
			// Polls every 0.2 s and waits with no limit, so fading back only happens once the
			// session reports playing.
			if (SessionInfo.current != null && SessionInfo.current.isPlaying)
				break;

			yield return new WaitForSeconds(0.2f);
		}

		// FADE OUT the fader
		SetFader(false);

		// with delay
		yield return new WaitForSeconds(FaderOffTime + 0.1f);

		// Runs only after the fade out has had FaderOffTime plus 0.1 s to finish.
		if (IsKilledAfterAutoFadedIN)
		{
			// must explicitly IRRECOVERABLY destroys the fader
			Union.Common.Toolkit.Destroy(gameObject);
		}
	}

    // Use this for initialization
    public void Start()
    {
        LoadFader();
    }

    // Update is called once per frame
    public void Update()
    {
        UpdateFader();
    }
}
