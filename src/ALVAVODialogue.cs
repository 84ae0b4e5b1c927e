using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialogue with a shader (a screen dimmer that blocks the field) and a skip button. The skip
/// button, when set on, jumps to its label: the steps up to the ActionSkipButton label of that
/// name run skipped. While the shader is on and not paused, the autoplayer waits.
/// </summary>
public class ALVAVODialogue : Dialogue
{
    public GameObject Shader;
    public Button SkipButton;

    private bool isShaderOn = false;
    private bool isShaderPaused = false;
    private string skipLabel = null;
    private string skippingTo = null;
    private bool isSkippingTo = false;
    private bool isSkipButtonWired = false;

    /// <summary>
    /// True while a shown dialogue has its shader on and not paused.
    /// </summary>
    public static bool IsShadedForAutoplayer
    {
        get
        {
            ALVAVODialogue dialogue = current as ALVAVODialogue;
            return dialogue != null && dialogue.isShaderOn && !dialogue.isShaderPaused;
        }
    }

    /// <summary>
    /// A paused shader stays off until unpaused, e.g. while the player makes the move a step waits for.
    /// </summary>
    public bool IsShaderPaused
    {
        get { return isShaderPaused; }
        set
        {
            isShaderPaused = value;
            RefreshShader();
        }
    }

    public override void Setup(ILevelExtension.LevelExtensionInfo info)
    {
        isShaderOn = false;
        isShaderPaused = false;
        ClearSkip();
        if (SkipButton != null && !isSkipButtonWired)
        {
            isSkipButtonWired = true;
            SkipButton.onClick.AddListener(() => SkipTo(skipLabel));
        }
        base.Setup(info);
        RefreshShader();
    }

    public void SetShader(bool isOn)
    {
        isShaderOn = isOn;
        RefreshShader();
    }

    private void RefreshShader()
    {
        if (Shader != null)
            Shader.SetActive(isShaderOn && !isShaderPaused);
    }

    /// <summary>
    /// Shows the skip button; pressing it skips to the label.
    /// </summary>
    public void SetSkipOn(string labelID)
    {
        skipLabel = labelID;
        if (SkipButton != null)
            SkipButton.gameObject.SetActive(true);
    }

    public void ClearSkip()
    {
        skipLabel = null;
        isSkippingTo = false;
        skippingTo = null;
        if (SkipButton != null)
            SkipButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The steps run skipped until the label of that name (to the end when there is none).
    /// </summary>
    public void SkipTo(string labelID)
    {
        skippingTo = labelID;
        isSkippingTo = true;
        if (SkipButton != null)
            SkipButton.gameObject.SetActive(false);
    }

    public override bool IsSkipping()
    {
        return base.IsSkipping() || isSkippingTo;
    }

    protected override void OnStep(ActionInfo action)
    {
        // Reaching the label ends the jump.
        ActionSkipButton label = action as ActionSkipButton;
        if (isSkippingTo && label != null && label.type == ActionSkipButton.Types.Label && label.labelID == skippingTo)
        {
            isSkippingTo = false;
            skippingTo = null;
        }
    }
}
