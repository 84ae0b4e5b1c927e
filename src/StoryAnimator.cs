using System.Collections;
using Yurowm.GameCore;
using UnityEngine;

// [[[[[[ class for story animation with a list of animation clip names ]]]]]]
public class StoryAnimator : MonoBehaviour, IAnimated
{

	public string[] Clips = new string[0];

	/// <summary>
	/// Looked up on every access, so it is null whenever no ContentAnimator sits on this object.
	/// </summary>
	public ContentAnimator Animator { get { return GetComponent<ContentAnimator>(); } }

	public IEnumerator GetAnimationNames()
	{
		for (int i = 0; i < Clips.Length; i++)
		{
			// Null entries are skipped, so the yielded count can be less than Clips.Length.
			if (Clips[i] == null) continue;
			yield return Clips[i];
		}
	}
}
