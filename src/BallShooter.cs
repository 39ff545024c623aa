/*
 * Runs the launcher. Dragging feeds an angle into DrawBallTrack, which projects the aim to the
 * first wall and lays out preview markers. StartShooting copies the current position and rotation
 * into shootPosition and shootRotation, and the Shooting coroutine then spawns numOfBalls balls
 * from them, 0.02 s apart. BallOut counts the balls that return, and the first one to return sets
 * the next launch x. When every ball is back, or after StopShootingAndWithdrawBalls, the
 * StageManager is asked to lower the blocks.
 */
using System.Security;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BallShooter : MonoBehaviour {

	GameObject objNumBalls;
	TextMesh objNumBallsTextMesh;
	Vector2 aimVector = Vector2.zero;
	float aimAngle;
	public float manualAngle;
	
	/// <summary>
	/// These four bounds are the playfield walls. Start turns them into the corner vectors that
	/// DrawBallTrack uses for wall hits.
	/// </summary>
	float max_x = 4.3f;
	float min_x = -4.3f;
	float max_y = 5.4f;
	float min_y = -5.6f;
	int numOfBalls = 50;

	public GameObject ball;
	public GameObject ballTrack;

	Vector2 vecUpRight;
	Vector2 vecUpLeft;
	Vector2 vecBottomRight;
	Vector2 vecBottomLeft;

	bool enableBallTrack;

	List<GameObject> MovingBalls = new List<GameObject>();
	bool stopShooting;
	bool pauseShooting;
	int numOfReturnedBalls;
	/// <summary>
	/// Starts at 180, which lies in the rejected range, so the first valid drag angle always passes
	/// the 0.2° change check.
	/// </summary>
	float trackAngle = 180;
	List<GameObject> trackBalls = new List<GameObject>();
	int numNeedShooting;
	int numShooted;
	Vector3 shootPosition;
	Vector3 orgPosition;
	Quaternion shootRotation;

	GameObject stageMgr;
	StageManager stageMgrScript;

	const float speedUp1st = 30f;
	const float speedUp2nd = 40;

	/// <summary>
	/// Intersects the infinite lines A1A2 and B1B2 and returns the point at parameter mu along B.
	/// Example: A from (0,-5) to (0,-4), B from (4.3,5.4) to (-4.3,5.4): determinant -8.6, mu 0.5,
	/// result (0, 5.4, -0.2).
	/// </summary>
	public Vector3 GetIntersectionPointCoordinates(Vector2 A1, Vector2 A2, Vector2 B1, Vector2 B2, out bool found) {
		float determinant = (B2.x - B1.x) * (A2.y - A1.y) - (B2.y - B1.y) * (A2.x - A1.x);

		// A zero determinant means the lines are parallel, so found is false and the zero vector
		// is returned.
		if (determinant == 0) {
			// No solution!
			found = false;
			return Vector3.zero;
		}

		float mu = ((A1.x - B1.x) * (A2.y - A1.y) - (A1.y - B1.y) * (A2.x - A1.x)) / determinant;

		found = true;

		return new Vector3(B1.x + (B2.x - B1.x) * mu, B1.y + (B2.y - B1.y) * mu, -0.2f);
	}

	public void EnableBallTrack() {
		enableBallTrack = true;
	}

	public void DisableBallTrack() {
		enableBallTrack = false;
	}

	void IncNumOfReturnedBalls(int incnum) {
		numOfReturnedBalls += incnum;
		objNumBallsTextMesh.text = "x" + numOfReturnedBalls;
	}

	/// <summary>
	/// The label is refreshed only when incnum is zero. Nonzero additions change the count and
	/// leave the text as it was.
	/// </summary>
	public void AddBalls(int incnum) {
		numOfBalls += incnum;
		if( incnum == 0 )
			objNumBallsTextMesh.text = "x" + numOfBalls;
	}

	void MakeBlocksDown() {
		stageMgrScript.BlocksDown();
	}

	/// <summary>
	/// The first ball back sets the shooter's new x and is destroyed, with the count label offset
	/// to its left when x &gt; 3.9. Later balls walk to the shooter instead.
	/// </summary>
	public void BallOut(GameObject theBall) {
	if(numOfReturnedBalls == 0) {
			transform.position = new Vector3(theBall.transform.position.x, transform.position.y, -0.2f);
			if(theBall.transform.position.x > 3.9f)
				objNumBalls.transform.position = new Vector3(theBall.transform.position.x-0.7f, transform.position.y+0.1f, -0.2f);
			else
				objNumBalls.transform.position = new Vector3(theBall.transform.position.x+0.2f, transform.position.y+0.1f, -0.2f);
			Destroy(theBall);
		}
		else {
			BallMover ballMover = theBall.GetComponent<BallMover>();
			ballMover.WalkSideToShooter();
			
		}
		IncNumOfReturnedBalls(1);
		// After a withdraw, stopShooting is true, so this skips lowering the blocks and
		// WithdrawBalls triggers it instead.
		if(!stopShooting && numOfReturnedBalls == numShooted) {
			Invoke("MakeBlocksDown", 0.5f);
		}
	}
	
	public void BallsJumpToShooter() {
		for(int i=0; i<MovingBalls.Count; i++) {
			if(MovingBalls[i]) {
				BallMover ballMover = MovingBalls[i].GetComponent<BallMover>();
				ballMover.JumpToShooter(transform.position);
			}
		}
	}

	/// <summary>
	/// Unpausing with balls still to fire restarts the coroutine, which exited when pauseShooting
	/// was set.
	/// </summary>
	public void PausingBalls(bool yesorno) {
		pauseShooting = yesorno;
		if(!yesorno && numNeedShooting != 0) {
			StartCoroutine(Shooting());
		}
		for(int i=0; i<MovingBalls.Count; i++) {
			if(MovingBalls[i]) {
				BallMover ballMover = MovingBalls[i].GetComponent<BallMover>();
				ballMover.SetPaused(yesorno);
			}
		}
	}

	public void ClearPausingBalls() {
		for(int i=0; i<MovingBalls.Count; i++) {
			if(MovingBalls[i]) {
				Destroy(MovingBalls[i]);
			}
		}
	}

	/// <summary>
	/// The first live ball decides the result. If it is already at the cap (30 for level 1, 40 for
	/// level 2), its speed is returned and nothing changes. Otherwise every live ball gains 0.5 and
	/// the first ball's new speed is returned: 29.8 becomes 30.3. With no live balls the method
	/// returns 0.
	/// </summary>
	public float SpeedUpBalls(int nSpeedUp) {
		bool first = true;
		float first_speed = 0;

		for(int i=0; i<MovingBalls.Count; i++) {
			if(MovingBalls[i]) {
				BallMover ballMover = MovingBalls[i].GetComponent<BallMover>();
				if( first ) {
					first = false;
					if( nSpeedUp == 1 && ballMover.speed >= speedUp1st) return ballMover.speed;
					if( nSpeedUp == 2 && ballMover.speed >= speedUp2nd) return ballMover.speed;

					first_speed = ballMover.speed + 0.5f;
				}
				ballMover.speed += 0.5f;
			}
		}

		return first_speed;
	}

	void Start () {
		stageMgr = GameObject.Find("StageManager");
		stageMgrScript = stageMgr.GetComponent<StageManager>();

		objNumBalls = GameObject.Find("NumBalls");
		objNumBallsTextMesh = objNumBalls.GetComponent<TextMesh>();

		vecUpRight = new Vector2(max_x, max_y);
		vecUpLeft = new Vector2(min_x, max_y);
		vecBottomRight = new Vector2(max_x, min_y);
		vecBottomLeft = new Vector2(min_x, min_y);

		orgPosition = transform.position;
		enableBallTrack = true;
	}

	public void SetNumOfBalls(int _num) {
		numOfBalls = _num;
		objNumBallsTextMesh.text = "x" + numOfBalls;
	}

	public void Restart() {
		transform.position = orgPosition;
		objNumBalls.transform.position = new Vector3(0.2f, transform.position.y+0.1f, -0.2f);
	}
	
	/// <summary>
	/// The angle is in degrees, with 0 pointing straight up and positive values turning left,
	/// matching aimDirection = (-sin, cos).
	/// </summary>
	public void DrawBallTrack(float givenAngle) {
		if( enableBallTrack == false ) return;
		
		if( givenAngle < 0 ) givenAngle += 360f;
		// After negatives are wrapped, anything between 85° and 275° points sideways or down and
		// is ignored.
		if( givenAngle > 85f && givenAngle < 275f ) {
			return;
		}
		
		float angleDiff = Mathf.Abs(givenAngle - trackAngle);
		if( angleDiff < 0.2f ) return;
		
		trackAngle = givenAngle;
		
		float dx = transform.position.x - max_x;
		float dy = transform.position.y - max_y;
		// This is the angle to the upper-right corner in the same convention, raised by 360 into
		// the 275–360 range. For a shooter at (0,-5) it is 337.5°, and the left corner gives
		// 22.5°.
		float shouldKeepAngle_Right = Mathf.Atan2( dy, dx ) * Mathf.Rad2Deg + 90 + 360;
		dx = transform.position.x - min_x;
		dy = transform.position.y - max_y;
		float shouldKeepAngle_Left = Mathf.Atan2( dy, dx ) * Mathf.Rad2Deg + 90;
		bool found;
		Vector3 intersectPos;
		Vector3 newAim;
		Vector3 aimDirection = new Vector3( -Mathf.Sin(givenAngle*3.1416f/180), Mathf.Cos(givenAngle*3.1416f/180), -0.02f);
		
		float diff1 = Mathf.Abs(givenAngle - shouldKeepAngle_Right);
		float diff2 = Mathf.Abs(givenAngle - shouldKeepAngle_Left);
		// Within 1° of a corner, the bounce sends the ball straight back along the aim.
		if( diff1 < 1f ) {
			intersectPos = new Vector3( max_x, max_y, -0.2f);
			newAim = new Vector3(-aimDirection.x, -aimDirection.y, 0);
		}
		else if( diff2 < 1f ) {
			intersectPos = new Vector3( min_x, max_y, -0.2f);
			newAim = new Vector3(-aimDirection.x, -aimDirection.y, 0);
		}
		else if( givenAngle > 180f && givenAngle < shouldKeepAngle_Right ) {
			intersectPos = GetIntersectionPointCoordinates(transform.position, transform.position + aimDirection, vecUpRight, vecBottomRight, out found);
			newAim = new Vector3(-aimDirection.x, aimDirection.y, 0);
		}
		else if( givenAngle > shouldKeepAngle_Left && givenAngle < 180f ) {
			intersectPos = GetIntersectionPointCoordinates(transform.position, transform.position + aimDirection, vecUpLeft, vecBottomLeft, out found);
			newAim = new Vector3(-aimDirection.x, aimDirection.y, 0);
		}
		else {
			intersectPos = GetIntersectionPointCoordinates(transform.position, transform.position + aimDirection, vecUpRight, vecUpLeft, out found);
			newAim = new Vector3(aimDirection.x, -aimDirection.y, 0);
		}

		RemoveTrackBalls();
		// Markers use shootRotation, which holds the rotation copied at the last StartShooting.
		GameObject b = Instantiate(ballTrack, intersectPos, shootRotation);
		trackBalls.Add(b);
		
		float distance = Vector2.Distance(transform.position, intersectPos);

		// Dots are spaced 0.5 apart, so a path of 10.4 gives 20 dots and a remainder of 0.8.
		float steps = distance * 2;
		int shareNum = (int)steps;
		float remainder = steps - shareNum;
		for(; shareNum > 0; shareNum--) {
			b = Instantiate(ballTrack, transform.position + aimDirection*0.5f*shareNum , shootRotation);
			trackBalls.Add(b);
			b.transform.localScale = new Vector3(0.4f, 0.4f, 1);
		}

		int i = 6;
		while (i > 0)
		{
			// Subtracting remainder keeps the 0.5 spacing across the bounce. In the example the
			// last dot is at 10.0, the wall at 10.4, and the first bounced dot at 10.5 along the
			// path.
			Vector3 nextPos = intersectPos + newAim * 0.5f * (i - remainder);
			// Post-bounce dots outside the walls or above the top are skipped, though i still
			// counts down.
			if (nextPos.x <= -4.5f || nextPos.x >= 4.5f || nextPos.y >= 5.6f)
			{
				i--;
				continue;
			}

			b = Instantiate(ballTrack, nextPos, shootRotation);
			trackBalls.Add(b);
			b.transform.localScale = new Vector3(0.4f, 0.4f, 1);
			i--;
		}

		transform.eulerAngles = new Vector3(0, 0, givenAngle);
	}

	public void RemoveTrackBalls() {
		for(int i=0; i<trackBalls.Count; i++)
			if(trackBalls[i])
				Destroy(trackBalls[i]);
		trackBalls.Clear();
	}

	/// <summary>
	/// Each pass fires one ball from the copied position and rotation. When the last ball is fired,
	/// the manager is told the shot has ended.
	/// </summary>
	IEnumerator Shooting () {
		while(true) {
			// The stop and pause flags exit before decrementing, so numNeedShooting still holds
			// the unfired count for a resume.
			if(stopShooting) break;
			if(pauseShooting) break;

			numNeedShooting--;
			GameObject ballInstant = Instantiate(ball, shootPosition, shootRotation);
			MovingBalls.Add(ballInstant);
			if(numNeedShooting == 0) {
				stageMgrScript.CurrStatus_ShotEnd();
                    break;
				}
			yield return new WaitForSeconds(0.02f);
		}
	}

	public void StartShooting() {
		// No shot is fired while the track is disabled.
		if( enableBallTrack == false ) return;

		if(manualAngle != 0) {
			transform.eulerAngles = new Vector3(0, 0, manualAngle);
		}
		RemoveTrackBalls();
		MovingBalls.Clear();
		stopShooting = false;
		pauseShooting = false;
		// numShooted holds the volley size that BallOut compares returns against. numNeedShooting
		// counts down as balls are fired.
		numShooted = numNeedShooting = numOfBalls;
		numOfReturnedBalls = 0;
		shootRotation = transform.rotation;
		shootPosition = transform.position;
		StartCoroutine(Shooting());
	}

	public void StopShootingAndWithdrawBalls() {
		// Repeated presses are ignored once a withdraw is under way.
		if(stopShooting) return;
		stopShooting = true;

		Invoke("WithdrawBalls", 0.03f);


	}

	void WithdrawBalls() {
		// ShotEnd is reported here only if the coroutine had not yet fired its last ball, so it is
		// sent once per volley.
		if(numNeedShooting != 0) {
			numNeedShooting = 0;
			stageMgrScript.CurrStatus_ShotEnd();
		}
		BallsJumpToShooter();
		Invoke("MakeBlocksDown", 0.8f);
	}

	/// <summary>
	/// True when exactly one ball of the current volley has been fired.
	/// </summary>
	public bool Is1stShot() {
		return numShooted - numNeedShooting == 1;
	}
}
