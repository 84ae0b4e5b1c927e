/*
 * Animates a ring of lamp dots with light patterns that change every two seconds. The dot with
 * Order 0 becomes the static controller and runs the pattern coroutine. That coroutine swaps one
 * shared static predicate, and every dot's Update applies the predicate to itself to show either
 * its lit or its unlit sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Union;
using Union.Common;
using Yurowm.GameCore;
using System.Collections;

public class SpinWheelDotDefined : MonoBehaviour {

    public GameObject UnlitSprite;
    public GameObject LitSprite;
    private bool state = false;

    public int Order = -1;
    public float Angle = -1;

    public static SpinWheelDotDefined controller = null;

    void LoadIt() {
        // Both sprites start hidden while state is false, so a dot stays fully dark until the
        // predicate first returns true.
        if (LitSprite != null)
            LitSprite.gameObject.SetActive(false);

        if (UnlitSprite != null)
            UnlitSprite.gameObject.SetActive(false);

        // Converts degrees to a fraction of a turn, so 90 becomes 0.25; LoadIt runs only from
        // Awake, so the division happens once.
        Angle /= 360f;

        if (Order < 0) return;

        if (Order == 0) {
            controller = this;
            SpinWheelDotDefined[] source = transform.parent.GetDirectChildren<SpinWheelDotDefined>(true, false);
            all = new SpinWheelDotDefined[source.Length];
            foreach (SpinWheelDotDefined dot in source) {
                if (dot.Order < 0 || dot.Order >= all.Length) continue;
                all[dot.Order] = dot;
            }
        }
    }

    void SetLight(bool value) {
        if (state != value) {
            state = value;

            if (UnlitSprite != null)
                UnlitSprite.gameObject.SetActive(!state);
            if (LitSprite != null)
                LitSprite.gameObject.SetActive(state);
        }
    }

    System.Collections.IEnumerator Program() {
        while(true) {
            func = x => Mathf.RoundToInt(Time.unscaledTime * 2) % 2 == 0;
            yield return new WaitForSeconds(2f);

            // A lit arc reaching 40 degrees either side of a point that sweeps one full turn per
            // second.
            func = x => Mathf.Abs(Mathf.DeltaAngle(Time.unscaledTime * 360, x.Angle * 360)) < 40f;
            yield return new WaitForSeconds(2f);

            // Dots with even and odd Order alternate, swapping once per second.
            func = x => Mathf.RoundToInt(Time.unscaledTime) % 2 == x.Order % 2;
            yield return new WaitForSeconds(2f);

            func = x => Mathf.Abs(Mathf.DeltaAngle(Time.unscaledTime * 360, x.Angle * 360)) < 30f || Mathf.Abs(Mathf.DeltaAngle(-Time.unscaledTime * 360, x.Angle * 360)) < 15f;
            yield return new WaitForSeconds(2f);

            // Waits until the fractional part of the time is at most 0.05, so the next fill begins
            // near the start of a second.
            while (Mathf.Abs(Time.unscaledTime - Mathf.Floor(Time.unscaledTime)) > 0.05f)
                yield return 0;
            
            // A dot lights once the elapsed fraction of the second passes its angle fraction,
            // filling the ring around once per second; the fill keeps running through the wait
            // below.
            func = x => Time.unscaledTime - Mathf.Floor(Time.unscaledTime) > x.Angle;
            yield return new WaitForSeconds(0.2f);

            while (Mathf.Abs(Time.unscaledTime - Mathf.Floor(Time.unscaledTime)) > 0.05f)
                yield return 0;
        }
    }

    void Awake() {
        LoadIt();
    }

    void OnEnable() {
        if (controller == this)
            StartCoroutine(Program());
    }

    void Update() {
        if (func != null)
            SetLight(func(this));
    }

    static SpinWheelDotDefined[] all = new SpinWheelDotDefined[0];
    static Func<SpinWheelDotDefined, bool> func = null;
}
