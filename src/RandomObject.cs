using UnityEngine;
using Union.Common;

/// <summary>
/// Случайным образом выбирает объект из списка. 
/// </summary>
public class RandomObject : MonoBehaviour {

	public GameObject[] Objects;
	public bool IsDestroyingOthers;

	void OnEnable() {
		// With no objects assigned, the direct children are used instead and kept in Objects.
		if (Objects.Length <= 0) {
			var children = Toolkit.GetDirectChildren<Transform>(this, true, false);
			Objects = new GameObject[children.Length];
			for (int ii = 0; ii < children.Length; ii++) {
				Objects[ii] = children[ii].gameObject;
			}
		}
		if (Objects.Length > 0) {
			// Null entries still count toward the pick, so landing on a null leaves every other
			// object inactive.
			int n = ALVAVOService.RandomRange(Objects.Length);
			for (int ii = 0; ii < Objects.Length; ii++) {
				if (Objects[ii] == null) {
					continue;
				}
				Objects[ii].SetActive(ii == n);
				if (IsDestroyingOthers && (ii != n)) {
					Objects[ii] = Toolkit.Destroy(Objects[ii]);
				}
			}
			// Only the chosen object is left to pick from when enabled again.
			if (IsDestroyingOthers)
				Objects = new GameObject[] { Objects[n] };
		}
	}
}
