/*
 * Component that only carries a ParticleSystem reference set in the inspector.
 */
using UnityEngine;

public class AfterEffectSandwichLayer : MonoBehaviour
{
	public ParticleSystem EffectPx;
}
