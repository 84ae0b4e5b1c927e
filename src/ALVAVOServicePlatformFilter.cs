/*
 * Shows, hides, unlocks or locks a UI object according to an integer platform filter read from
 * ALVAVOService.Instance. RefreshFilter turns that value into a pass or fail result with the
 * chosen test and then applies the chosen action. It runs on Start and again on every OnEnable, so
 * the object is re-evaluated each time it becomes active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ALVAVOServicePlatformFilter : MonoBehaviour {
    public enum FilterActions { Activate, Deactivate, UnlockButton, LockButton };
    public ALVAVOService.PlatformFilters Filter;
    public bool IsTrue;
    public bool IsFalse;
    public GameObject FilterObject;
    public FilterActions Action;
    public int MinValue = -1;
    public int MaxValue = -1;
    public int DefaultValue = 1;

    public void RefreshFilter() {
        int filterValue = ALVAVOService.Instance.GetPlatformFilter(Filter);
        // A negative value from the service means no value and falls back to DefaultValue; if that
        // is negative too, nothing is changed.
        if (filterValue < 0) filterValue = DefaultValue;

        if (filterValue < 0) return;

        if (FilterObject == null) FilterObject = this.gameObject;

        // Later tests override earlier ones: IsFalse replaces IsTrue, and a range replaces both.
        // With no test set, result stays -1, so both object actions hide the object and both
        // button actions disable it.
        int result = -1;
        if (IsTrue) result = filterValue > 0 ? 1 : 0;
        if (IsFalse) result = filterValue <= 0 ? 1 : 0;
        // A negative bound is open, e.g. MinValue 2 and MaxValue -1 with a value of 3 gives 1.
        if (MinValue >= 0 || MaxValue >= 0)
            result = (MinValue < 0 || filterValue >= MinValue) && (MaxValue < 0 || filterValue <= MaxValue) ? 1 : 0;

        if (Action == FilterActions.Activate) {
            if (FilterObject != null)
                FilterObject.gameObject.SetActive(result > 0);
        } else if (Action == FilterActions.Deactivate) {
            if (FilterObject != null)
                FilterObject.gameObject.SetActive(result == 0);
        } else if (Action == FilterActions.UnlockButton) {
            FilterObject.GetComponent<Button>().interactable = result > 0;
        } else if (Action == FilterActions.LockButton) {
            FilterObject.GetComponent<Button>().interactable = result == 0;
        }
    }

    public void OnEnable() {
        RefreshFilter();
    }

    public void Start() {
        RefreshFilter();
    }
}
