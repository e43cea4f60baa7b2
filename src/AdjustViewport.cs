/*
 * Letterboxes or pillarboxes the camera once at Start. Adjust fits a centred viewport rect to the
 * manual aspect, shrinks it again so its pixel area matches the target aspect, then shifts it by
 * offset in normalized viewport units.
 */
using UnityEngine;

public class AdjustViewport : MonoBehaviour {

	[SerializeField]
	public Vector2 manual = new Vector2(1280f, 720f);
	[SerializeField]
	public Vector2 target = new Vector2(1280f, 720f);
	[SerializeField]
	public Vector2 offset = new Vector2(0f, 0f);
	// Use this for initialization
	void Start () {
		Adjust();
	}

	public void Adjust() {
		Camera cam = camera;
		if(cam == null) return;
		Rect rect = new Rect();
		// This is screen aspect divided by manual aspect. For a 1024x768 screen and 1280x720 it is
		// 0.8 / 1.067 = 0.75, giving full width, height 0.75 and y 0.125; the second pass then
		// gets ratioReal 1 and changes nothing.
		float ratio = Screen.width / (float)manual.x / (Screen.height / (float)manual.y);
		if(ratio < 1f) {
			rect.width  = 1f;
			rect.height = Screen.width / (float)manual.x / (Screen.height / (float)manual.y);
			rect.x = 0f;
			rect.y = (1f - rect.height) * 0.5f;
		} else {
			rect.width = Screen.height / (float)manual.y / (Screen.width / (float)manual.x);
			rect.height = 1f;
			rect.x = (1f - rect.width) * 0.5f;
			rect.y = 0f;
		}

		float ratioReal = Screen.width * rect.width / (float)target.x / (Screen.height * rect.height / (float)target.y);
		if(ratioReal < 1f) {
			float reduceRate = ratioReal; // reduceRate < 1
			rect.height = rect.height * reduceRate;
			rect.y = (1f - rect.height) * 0.5f;
		} else {
			float reduceRate = 1f / ratioReal; // reduceRate <= 1
			rect.width = rect.width * reduceRate;
			rect.x = (1f - rect.width) * 0.5f;
		}

		rect.x = rect.x + offset.x;
		rect.y = rect.y + offset.y;
		cam.rect = rect;
	}
}
