/*
 * Places a star notch along its parent rect's width in proportion to that star's score threshold
 * divided by the third-star score, so the third star sits at 95% of the width.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ScoreBarNotchRect : ScoreBarNotch {

	protected override void OnEnable() {
		float f = 0;
		float l = SessionInfo.current.design.thirdStarScore;
		switch (star) {
			case StarType.First:
			f = SessionInfo.current.design.firstStarScore;
			break;
			case StarType.Second:
			f = SessionInfo.current.design.secondStarScore;
			break;
			case StarType.Third:
			f = SessionInfo.current.design.thirdStarScore;
			break;
		}
		// For thresholds 100, 200 and 400, the second star gives f = 0.5 and x = xMin + width ×
		// 0.475.
		f = f / l;
		Rect parent_rect = (rect.parent as RectTransform).rect;
		Vector2 position = rect.anchoredPosition;
		position.x = parent_rect.xMin + parent_rect.width * 0.95f * f;
		rect.anchoredPosition = position;
	}
}
