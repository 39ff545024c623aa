/*
 * Pressing the central bottom area stops the volley and pulls the balls back to the shooter.
 */
using UnityEngine;

public class BottomBHandler : MonoBehaviour {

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
	
	void OnMouseDown() {

		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float x = mousePosition.x;
		float y = mousePosition.y;

		// The central rectangle spans |x| < 1.7 and y between -7.8 and -6.2.
		if (x > -1.7f && x < 1.7f
			&& y > -7.8f && y < -6.2f) {
			bShooterScript.StopShootingAndWithdrawBalls();
			return;
		}
		if(x < 4.2f && x > 2.6f
			&& y > -7.7f && y < -6.3f) {
			return;
		}
	}
}
