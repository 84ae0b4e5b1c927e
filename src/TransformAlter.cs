/*
 * Copies local position, rotation and scale from either the Mobile or the Desktop reference onto
 * this object. It also copies the RectTransform anchors, position and size when both objects have
 * one. IsMobile returns false, so Awake picks Desktop.
 */
using UnityEngine;

public class TransformAlter : MonoBehaviour
{
    public Transform Mobile;
    public Transform Desktop;

    public static bool IsDesktop()
    {
        return !IsMobile();
    }

    public static bool IsMobile()
    {
        return false;
    }

    internal void SetTransform(int forcedMobile = -1)
    {
        var result = false;
        // Negative forcedMobile defers to IsMobile; 0 forces Desktop and any positive value forces
        // Mobile. A missing reference leaves the object unchanged.
        if (forcedMobile < 0)
        {
            result = IsMobile();
        }
        else
        {
            result = (forcedMobile > 0);
        }

        var trans = (result ? Mobile : Desktop);
        if (trans == null) return;
        this.transform.localPosition = trans.localPosition;
        this.transform.localRotation = trans.localRotation;
        this.transform.localScale = trans.localScale;

        var ts = GetComponent<RectTransform>();
        var td = trans.GetComponent<RectTransform>();
        if (ts != null && td != null)
        {
            ts.anchorMin = td.anchorMin;
            ts.anchorMax = td.anchorMax;
            ts.anchoredPosition = td.anchoredPosition;
            ts.sizeDelta = td.sizeDelta;
        }
    }

    public void Awake()
    {
        SetTransform();
    }

    public int callbackOrder
    {
        get { return 0; }
    }
}
