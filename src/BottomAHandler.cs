/*
 * A horizontal drag control. The pointer x, clamped to ±1.79, moves DragBall and becomes an aim
 * angle. Releasing low enough fires, and any open popup blocks input.
 */
using UnityEngine;

public class BottomAHandler : MonoBehaviour {

	GameObject bShooter;
	BallShooter bShooterScript;
	GameObject stageMgr;
	StageManager stageMgrScript;

	GameObject dragBall;

	// Use this for initialization
	void Start () {
		bShooter = GameObject.Find("Shooter");
		bShooterScript = bShooter.GetComponent<BallShooter>();
		stageMgr = GameObject.Find("StageManager");
		stageMgrScript = stageMgr.GetComponent<StageManager>();

		dragBall = GameObject.Find("DragBall");
	}
	
	void OnMouseDrag() {

		if (stageMgrScript.IsAnyPopup()) return;
		
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float mouse_x = mousePosition.x;
		if( mouse_x > 1.79f)
			mouse_x = 1.79f;
		else if( mouse_x < -1.79f )
			mouse_x = -1.79f;

		dragBall.transform.position = new Vector3( mouse_x, -6.5f, -0.2f);

		// Pointer x maps linearly to an angle, so 0.9 gives -45°, which wraps to 315° (up and to
		// the right). Beyond about ±1.7 the angle passes 85° and DrawBallTrack ignores it.
		float angle = (-mouse_x / 1.8f) * 90;
		bShooterScript.DrawBallTrack(angle);
	}

	void OnMouseUp() {

		if (stageMgrScript.IsAnyPopup()) return;

		// DragBall snaps back to centre on every release, including cancelled ones.
		dragBall.transform.position = new Vector3( 0, -6.5f, -0.2f);
		
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float y = mousePosition.y;

		// Releasing above y -3.2 cancels the shot and only clears the preview.
		if (y > -3.2f) {
			bShooterScript.RemoveTrackBalls();
			return;
			}

		stageMgrScript.CurrStatus_ShotStart();
	}
	
	void OnMouseDown() {


		if (stageMgrScript.IsAnyPopup()) return;

		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float x = mousePosition.x;
		float y = mousePosition.y;

		if (x > -4.2f && x < -2.6f && y > -7.7f && y < -6.3f) {
			return;
		}

		if (x < 4.2f && x > 2.6f && y > -7.7f && y < -6.3f) {
			return;
		}
	}
}
