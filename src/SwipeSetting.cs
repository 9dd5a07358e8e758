/*
 * Turns mouse or touch drags and taps into setting changes on Gameplay.Instance. While the button
 * is held, it measures the speed between consecutive frames and sends at most one swipe or one tap
 * per press. A press that stays short and still counts as a tap on release. The arrow keys send
 * the same calls.
 */
using UnityEngine;

public class SwipeSetting : MonoBehaviour {

	[SerializeField]
	private float swipeSpeed;
	[SerializeField]
	private float tapMaxLength;
	[SerializeField]
	private float tapMinDuration;

	private float lastTouchTime;
	private Vector2 lastTouchPos = new Vector2 (0, 0);
	private bool swiped;
	private bool tapped;

	private Vector2 downTouchPos = new Vector2 (0, 0);
	private float downTouchTime;

	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			downTouchPos = Input.mousePosition;
			downTouchTime = Time.time;
			lastTouchPos = Input.mousePosition;
			swiped = false;
			tapped = false;
		}

		if(Input.GetMouseButton(0) && !swiped && !tapped){
			// Distance moved since the previous frame. speed below is that distance in pixels per
			// second.
			float delta = (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0) - new Vector3 (lastTouchPos.x, lastTouchPos.y, 0)).magnitude;
			float timeDelta = Time.time - lastTouchTime;
			float speed = delta / timeDelta;

			// Horizontal movement gives the direction directly. When vertical movement dominates,
			// moving up on the right half or down on the left half counts as +1 and the other
			// cases as -1, like turning a wheel around the screen centre.
			float dir = Mathf.Sign(Input.mousePosition.x-lastTouchPos.x);

			if (Mathf.Abs(Input.mousePosition.y-lastTouchPos.y) > Mathf.Abs(Input.mousePosition.x-lastTouchPos.x)) {
				if ((Input.mousePosition.y > lastTouchPos.y && Input.mousePosition.x > Screen.width/2f) ||
					(Input.mousePosition.y < lastTouchPos.y && Input.mousePosition.x < Screen.width/2f)) {
					dir = 1;
				} else {
					dir = -1;
				}
			}

			lastTouchPos = Input.mousePosition;
			lastTouchTime = Time.time;

			// For example, 30 px in 0.02 s is 1500 px/s. Above swipeSpeed, a positive direction
			// sends SwipeSetting(false) and a negative one sends SwipeSetting(true).
			if (speed > swipeSpeed) {
				if (dir > 0) {
					Gameplay.Instance.SwipeSetting (false);
					swiped = true;
				} else if (dir < 0) {
					Gameplay.Instance.SwipeSetting (true);
					swiped = true;
				}
			}

			// Holding for tapMinDuration without swiping also counts as a tap.
			if (Time.time - downTouchTime >= tapMinDuration) {
				Gameplay.Instance.SettingTapped ();
				tapped = true;
			}
		}

		if (Input.GetMouseButtonUp (0)) {
			lastTouchPos = new Vector2 (0, 0);
			lastTouchTime = 0;

			float tapLength = (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0) - new Vector3 (downTouchPos.x, downTouchPos.y, 0)).magnitude;
			if (tapLength < tapMaxLength && !swiped && !tapped) {
				Gameplay.Instance.SettingTapped ();
			}
		}

		if (Input.GetKeyDown (KeyCode.LeftArrow)) {
			Gameplay.Instance.SwipeSetting (false);
		}

		if (Input.GetKeyDown (KeyCode.RightArrow)) {
			Gameplay.Instance.SwipeSetting (true);
		}

		if (Input.GetKeyDown(KeyCode.DownArrow)){
			Block[] allBlocksInScene = FindObjectsOfType<Block>();
			foreach (Block block in allBlocksInScene){
				// SettingTapped is called once for each unparented Block found.
				if (block.transform.parent == null){
					Gameplay.Instance.SettingTapped ();
				}
			}
		}
	}
}
