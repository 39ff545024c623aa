/*
 * Turns drags over the board into aim previews and fires on release.
 */
using UnityEngine;

public class Board : MonoBehaviour {
	GameObject bShooter;
	BallShooter bShooterScript;
	GameObject stageMgr;
	StageManager stageMgrScript;

	// Use this for initialization
	void Start () {
		bShooter = GameObject.Find("Shooter");
		bShooterScript = bShooter.GetComponent<BallShooter>();
		stageMgr = GameObject.Find("StageManager");
		stageMgrScript = stageMgr.GetComponent<StageManager>();
	}
	
	void OnMouseDrag() {
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float x = mousePosition.x;
		float y = mousePosition.y;

		float dx = bShooter.transform.position.x - x;
		float dy = bShooter.transform.position.y - y;
		// This uses the same angle convention as DrawBallTrack: a pointer straight above the
		// shooter gives atan2(-dy, 0) = -90, plus 90, which is 0°.
		float angle = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg + 90;
		bShooterScript.DrawBallTrack(angle);
	}

	void OnMouseUp() {
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float y = mousePosition.y;

		// A release below the playfield floor at -5.6 cancels the shot and clears the preview.
		if (y < -5.6f) {
			bShooterScript.RemoveTrackBalls();
			return;
		}

		stageMgrScript.CurrStatus_ShotStart();
	}



}
