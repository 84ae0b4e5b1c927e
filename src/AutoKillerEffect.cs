/*
 * Plays a one-shot effect of a sound, particle systems and an animation. It reports completion
 * once the longest particle system, or KillTime if that is longer, has run out. Launch starts
 * everything and sets deathTime, and IsComplete compares the clock against it.
 */
using UnityEngine;
using Yurowm.GameCore;
using System.Collections;

public class AutoKillerEffect: IEffect, ISounded, IAnimated {
    public string SoundName;
    public string AnimationName;
    public float KillTime = -1;
    protected override void Start() {
        if (!animator)
            Initialize();
    }

    float deathTime;
    public override bool IsComplete() {
        // deathTime starts at zero, so this reports complete before Launch has run.
        return Time.time >= deathTime;
    }

    public override void Launch() {
        if (sound)
            sound.Play(SoundName);

        // Every particle system in the hierarchy that is not already playing gets this one shared
        // seed, so they randomize alike.
        uint seed = (uint)Random.Range(int.MinValue, int.MaxValue);

        float maxDuration = 0;

        foreach (var t in transform.AndAllChild(true)) {
            var ps = t.GetComponent<ParticleSystem>();
            if (ps) {
                if (!ps.isPlaying) {
                    ps.randomSeed = seed;
                    ps.Play();
                }
                
                maxDuration = Mathf.Max(maxDuration, GetDuration(ps));
            }
        }
        // KillTime can only lengthen the lifetime, and the default of -1 never beats a duration of
        // zero or more. Example: duration 2 plus start lifetime 1.5 gives 3.5, and a KillTime of 5
        // raises it to 5.
        if (maxDuration < KillTime)
            maxDuration = KillTime;
        
        if (animator && !string.IsNullOrEmpty(AnimationName))
            animator.Play(AnimationName);

        deathTime = Time.time + maxDuration;
    }

    public float GetDuration(ParticleSystem particleSystem) {
        return particleSystem.main.duration + particleSystem.main.startLifetimeMultiplier;
    }

    public IEnumerator GetSoundNames() {
        if (!string.IsNullOrEmpty(SoundName))
            yield return SoundName;
    }

    public IEnumerator GetAnimationNames() {
        if (!string.IsNullOrEmpty(AnimationName))
            yield return AnimationName;
    }
}
