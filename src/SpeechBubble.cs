/*
 * Shows a line of dialogue in a bubble, points an arrow or connector at the speaking character's
 * pose, and can reveal TextMeshPro text letter by letter by scaling each glyph's quad. Say sets
 * the text, the arrow and the click state, and Show activates the object, starts the teletype
 * coroutine and plays the "Show" animation. The coroutine advances a fractional character index
 * each frame, and RefreshTeleType rescales the glyphs around that index. A click during the reveal
 * only speeds it up; a click afterwards, or the hold timer running out, sets clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

[RequireComponent(typeof(ContentAnimator))]
public class SpeechBubble : ILiveContent, IAnimated {

    /// <summary>
    /// The new modifier hides an inherited member of the same name; this one is filled in
    /// Initialize.
    /// </summary>
    private new ContentAnimator animator;

    public RectTransform arrow;
    public Text label;
    [NonSerialized]
    public bool teletype = true;

    public float teletypeWait = 0.5f;
    public float teletypeSpeed = 0.05f;
    public AnimationCurve teletypeLetterScale = new AnimationCurve();
    public float teletypeEffectLength = 3f;
    public float teletypeShowTimeMin = 5f;
    public float teletypeShowTimeByChar = 0.2f;

    public TextMeshPro labelTMP;

    public Button clickHandler;
    [NonSerialized]
    public bool clicked;
    public Transform arrowConnector;
    public float arrowConnnectorScale;
    public Transform characterBubbleConnector;

    /// <summary>
    /// Must run before Say or Show, since both use the cached animator and the click button.
    /// </summary>
    public override void Initialize() {
        animator = GetComponent<ContentAnimator>();
        
        clickHandler.gameObject.SetActive(false);
        clickHandler.onClick.AddListener(OnClick);
    }

    public void Say(string text, Character character, bool teletype) {
        if (label != null)
            label.text = text;
        if (labelTMP != null)
            labelTMP.text = text;
        this.teletype = teletype;


        if (arrow != null) {
            if (character && character.currentPose) {
                arrow.gameObject.SetActive(true);
                arrowConnector = character.currentPose.bubbleConnector;
                // The arrow's x scale is 1 when the arrow is right of the pose's connector and -1
                // otherwise, so it faces the character.
                arrow.localScale = new Vector3(arrow.position.x > arrowConnector.position.x ? 1 : -1, arrow.localScale.y, 1);
            } else
                arrow.gameObject.SetActive(false);
        } else if (arrowConnector != null && character && character.currentPose) {
            // Without an arrow, the connector itself is placed on the pose's connector here, and
            // Update keeps it there each frame.
            characterBubbleConnector = character.currentPose.bubbleConnector;
            if (characterBubbleConnector != null) {
                arrowConnector.transform.position = characterBubbleConnector.transform.position;
                arrowConnector.transform.rotation = characterBubbleConnector.transform.rotation;
                if (arrowConnnectorScale > 0)
                    arrowConnector.transform.localScale = Vector3.one * arrowConnnectorScale;
            }
        }

        // Callers can poll clicked; it is cleared for each new line.
        clicked = false;
        clickHandler.gameObject.SetActive(true);
    }

    public void OnClick() {
        // While letters are still appearing, a click only sets the flag that makes ShowTeleType
        // run five times faster.
        if (IsTeletyping) {
            IsTeletypingClicked = true;
            return;
        }

        clicked = true;
        clickHandler.gameObject.SetActive(false);
    }

    void Update() {
        if (arrow != null) {
            if (arrowConnector && arrow.gameObject.activeSelf) {
                arrow.position = arrowConnector.position;
                arrow.localRotation = Quaternion.Euler(0, 0, Utils.Angle(Utils.To2D(arrow.localPosition)) + 90);

                // Skipped when the parent's world y scale is zero to avoid dividing by it; the
                // length is the connector distance in parent units divided by 30.
                if (arrow.parent.lossyScale.y != 0)
                    arrow.localScale = new Vector3(
                        arrow.localScale.x, Vector3.Distance(arrowConnector.position, arrow.parent.position) / arrow.parent.lossyScale.y / 30, 1
                    );
            }
        } else if (arrowConnector != null && characterBubbleConnector != null) {
            arrowConnector.transform.position = characterBubbleConnector.transform.position;
            arrowConnector.transform.rotation = characterBubbleConnector.transform.rotation;
            if (arrowConnnectorScale > 0)
                arrowConnector.transform.localScale = Vector3.one * arrowConnnectorScale;
        }
    }

    public IEnumerator Show() {
        gameObject.SetActive(true);

        StartTeleType();
        
        yield return animator.PlayAndWait("Show");
    }

    public IEnumerator Hide() {
        yield return animator.PlayAndWait("Hide");
        gameObject.SetActive(false);
    }

    public IEnumerator GetAnimationNames() {
        yield return "Show";
        yield return "Hide";
    }
    #region Teletyping
    int teletypeLength;
    /// <summary>
    /// A last index below zero makes the next refresh rescale every character.
    /// </summary>
    float teletypeIndex = -1;
    float teletypeIndexLast = -1;
    Vector3[][] copyOfVertices = new Vector3[0][];
    Matrix4x4 matrix;

    TMPro.TextMeshPro m_TextComponent {
        get { return labelTMP; }
    }

    public bool IsTeletyping {
        get {
            if (!teletype || labelTMP == null)
                return false;
            if (!gameObject.activeSelf)
                return false;
            // The reveal ends only once the index passes the last character by the effect length
            // plus one, so trailing letters finish growing; with 10 characters and length 3 that
            // is index 14.
            if (teletypeIndex >= teletypeLength + teletypeEffectLength + 1)
                return false;
            return true;
        }
    }

    public bool IsTeletypingClicked { get; private set; }

    void StartTeleType() {
        if (!teletype || labelTMP == null)
            return;

        labelTMP.ForceMeshUpdate();
        TMPro.TMP_TextInfo textInfo = labelTMP.textInfo;

        teletypeIndex = 0;
        teletypeIndexLast = -1;
        teletypeLength = textInfo.characterCount;

        IsTeletypingClicked = false;

        // The outer array only grows, but each inner array is reallocated to the current vertex
        // count of its mesh.
        if (copyOfVertices.Length < textInfo.meshInfo.Length)
            copyOfVertices = new Vector3[textInfo.meshInfo.Length][];

        for (int i = 0; i < textInfo.meshInfo.Length; i++) {
            int limit = textInfo.meshInfo[i].vertices.Length;
            copyOfVertices[i] = new Vector3[limit];
        }

        // With the index at 0 this first pass scales every visible glyph by the curve's value at 0
        // before the coroutine starts.
        RefreshTeleType();

        StartCoroutine(ShowTeleType());
    }

    void RefreshTeleType() {
        if (!teletype || labelTMP == null)
            return;

        // Nothing changed since the last pass, so the mesh upload is skipped.
        if (teletypeIndex == teletypeIndexLast)
            return;

        TMPro.TMP_TextInfo textInfo = labelTMP.textInfo;
        int teleEffectCeil = Mathf.CeilToInt(teletypeEffectLength);

        int i, j;
        if (teletypeIndexLast < 0) {
            teletypeIndexLast = 0;
            i = 0;
            j = teletypeLength - 1;
        } else {
            // Otherwise the range runs from the last index minus the rounded-up effect length to
            // the rounded-up current index, clamped to the text.
            i = Mathf.FloorToInt(teletypeIndexLast) - teleEffectCeil;
            if (i < 0)
                i = 0;
            j = Mathf.CeilToInt(teletypeIndex);
            if (j >= teletypeLength)
                j = teletypeLength - 1;
        }

        // p is 1 for characters at or behind p1, 0 at or ahead of the index, linear between; at
        // index 5 with length 3, characters 2, 3, 4 and 5 get 1, 0.667, 0.333 and 0.
        float p1 = teletypeIndex - teletypeEffectLength;
        float p2 = teletypeIndex;

        for (int c = i; c <= j; c++) {

            float x = c;
            float p;
            if (x <= p1)
                p = 1;
            else if (x >= p2)
                p = 0;
            else
                p = (p2 - x) / (p2 - p1);

            float m = teletypeLetterScale.Evaluate(p);

            int charI = c;

            // Characters without a visible quad, such as spaces, have no vertices to scale.
            if (!textInfo.characterInfo[charI].isVisible)
                continue;

            int meshI = textInfo.characterInfo [charI].materialReferenceIndex;
            int vertexI = textInfo.characterInfo [charI].vertexIndex;

            Vector3[] vertices = textInfo.meshInfo [meshI].vertices;

            Vector3 offset = Vector3.zero;
            // Each glyph is a quad of four vertices from vertexIndex; scaling about their average
            // keeps the letter centred.
            for (int v = 0; v < 4; v++)
                offset += vertices [vertexI + v];
            offset /= 4.0f;

            for (int v = 0; v < 4; v++)
                copyOfVertices [meshI] [vertexI + v] = (vertices [vertexI + v] - offset) * m + offset;
        }

        // Every mesh is uploaded, one per material used by the text.
        for (int p = 0; p < textInfo.meshInfo.Length; p++) {
            textInfo.meshInfo [p].mesh.vertices = copyOfVertices [p];
            m_TextComponent.UpdateGeometry (textInfo.meshInfo [p].mesh, p);
        }
    }

    IEnumerator ShowTeleType() {
        if (!teletype || labelTMP == null)
            yield break;

        // Letters stay at their starting scale for this delay.
        yield return new WaitForSeconds(teletypeWait);
        while (true) {
            if (teletypeIndex >= teletypeLength + teletypeEffectLength + 1)
                break;
            if (!gameObject.activeSelf)
                break;

            RefreshTeleType();
            yield return new WaitForEndOfFrame();

            // The index advances one character per teletypeSpeed seconds; after a click the step
            // is a fifth of that, so 0.05 becomes 0.01.
            if (IsTeletypingClicked)
                teletypeIndex += Time.deltaTime / (teletypeSpeed / 5);
            else
                teletypeIndex += Time.deltaTime / teletypeSpeed;
        }

        // Hold time is 0.2 s per character but at least the minimum: 40 characters give 8 s, 10
        // give 5 s.
        float time = teletypeLength * teletypeShowTimeByChar;
        if (time < teletypeShowTimeMin)
            time = teletypeShowTimeMin;

        while (true) {
            if (!gameObject.activeSelf)
                break;
            if (time <= 0) {
                // Running out of time counts as a click.
                clicked = true;
                break;
            }
            yield return new WaitForEndOfFrame();
            time -= Time.deltaTime;
        }
    }
    #endregion
}
