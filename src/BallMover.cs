/*
 * Moves one ball in a straight line and predicts each contact ahead of time instead of relying on
 * physics callbacks. CheckRay casts three rays (the centre and two side rays offset by the ball
 * radius) to find the ball-centre position at the next contact, the reflected direction and the
 * object hit; it also finds the first gem on the path. FixedUpdate advances the ball and watches
 * for it to pass that stored point along one axis. Then it notifies walls, blocks, shooter or
 * stage manager, carries the leftover distance onto the reflected direction and calls CheckRay
 * again. JumpToShooter and WalkSideToShooter replace the prediction with a target near the
 * shooter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallMover : MonoBehaviour
{
	/// <summary>
	/// Scene objects and their scripts, found by name in Start. CheckRay and FixedUpdate use them,
	/// so Start must run before either.
	/// </summary>
	GameObject stageMgr;
	StageManager stageMgrScript;
	GameObject bShooter;
	BallShooter bShooterScript;
	GameObject wallBtm;
	GameObject wallUp;
	GameObject wallRight;
	GameObject wallLeft;
	WallUp wUpScript;
	WallRight wRightScript;
	WallLeft wLeftScript;
	
	public float lifetime = 2f;
	public float speed = 20f;
	/// <summary>
	/// The object the current prediction will hit. FixedUpdate compares it by reference with the
	/// walls and shooter, and by name characters to detect blocks.
	/// </summary>
	GameObject colliderObj;
	/// <summary>
	/// Second object struck when both side rays hit different objects at almost the same distance;
	/// it is set only in that case.
	/// </summary>
	GameObject colliderObjAnother;
	/// <summary>
	/// Ball-centre position at the predicted contact. FixedUpdate treats the contact as reached
	/// once the ball passes this point on the axis chosen by collCheckX.
	/// </summary>
	Vector2 collidingPoint;
	/// <summary>
	/// Direction the ball takes after the predicted contact; ReflectedPoint also uses it to carry
	/// the overshoot.
	/// </summary>
	Vector2 collidingReflectVec;
	/// <summary>
	/// True when x is the dominant axis of motion, so the pass-the-point test compares x; otherwise
	/// it compares y.
	/// </summary>
	bool collCheckX;
	/// <summary>
	/// True when the ball moves toward larger values on the chosen axis, so passing means greater
	/// than rather than less than.
	/// </summary>
	bool collCheckInc;
	public int damage = 1;
	/// <summary>
	/// While true, FixedUpdate returns before moving, but frameCnt still counts.
	/// </summary>
	bool paused = false;
	uint frameCnt = 0;
	/// <summary>
	/// Kept from the last CheckRay so that, after a gem is touched, the next gem search can reuse
	/// the old centre-ray hit point.
	/// </summary>
	Ray2D theRay;
	RaycastHit2D hitOrigin;
	
	/// <summary>
	/// Ball radius in world units; the side rays and all contact offsets use it.
	/// </summary>
	float ballRadius = 0.2f;
	float floatTolerance = 0.0001f;
	/// <summary>
	/// Gem predicted on the current path. DetectGemByRay does nothing while it is set, so only one
	/// gem is tracked at a time.
	/// </summary>
	GameObject colliderGem;
	public int debugLine;

	/// <summary>
	/// Intersects the infinite lines A1-A2 and B1-B2 and returns the point on line B. determinant is
	/// their cross product, so zero means parallel lines, giving found false and Vector2.zero.
	/// Example: A (0,0)-(0,1) and B (-1,2)-(1,2) give determinant 2, mu 0.5 and the point (0,2).
	/// </summary>
	public Vector2 GetIntersectionPointCoordinates(Vector2 A1, Vector2 A2, Vector2 B1, Vector2 B2, out bool found)
	{
		var determinant = (B2.x - B1.x) * (A2.y - A1.y) - (B2.y - B1.y) * (A2.x - A1.x);

		if (determinant == 0)
		{
			// No solution!
			found = false;
			return Vector2.zero;
		}

		// mu is the fraction along B1 to B2, so 0 yields B1 and 1 yields B2; the result is not
		// limited to the segment.
		var mu = ((A1.x - B1.x) * (A2.y - A1.y) - (A1.y - B1.y) * (A2.x - A1.x)) / determinant;

		found = true;

		return new Vector2(B1.x + (B2.x - B1.x) * mu, B1.y + (B2.y - B1.y) * mu);
	}

	/// <summary>
	/// Builds a log label from eulerAngles.z. In Unity a z rotation of 90 turns up toward negative
	/// x, so the arrows follow the ball's heading. Values at or below 0 fall through to the up
	/// arrow.
	/// </summary>
	string angleToString(float angle) {
		if (angle > 270f)
			return "■↗" + angle;
		else if (angle == 270f)
			return "■→" + angle;
		else if (angle > 180f)
			return "■↘" + angle;
		else if (angle == 180f)
			return "■↓" + angle;		
		else if (angle > 90f)
			return "■↙" + angle;
		else if (angle == 90f)
			return "■←" + angle;
		else if (angle > 0f)
			return "■↖" + angle;
		return "■↑" + angle;
	}

	bool IsPointWallInside(Vector2 pnt) {
		// Accepts only points where the whole ball fits inside the play field of x plus or minus
		// 4.5 and y plus or minus 5.6. With radius 0.2 and the tolerance, x must lie strictly
		// between -4.3001 and 4.3001.
		if (pnt.x > (-4.5f + ballRadius - floatTolerance) && pnt.x < (4.5f - ballRadius + floatTolerance)
			&& pnt.y > (-5.6f + ballRadius - floatTolerance) && pnt.y < (5.6f - ballRadius + floatTolerance)) 
				return true;
		return false;
	}

	/// <summary>
	/// pntA and pntB are the side-ray hits. Their midpoint always lies on the centre ray, because
	/// the side rays start plus and minus ballRadius across the direction and run parallel.
	/// Shifting the surface A-B out by one radius along the normal gives the line the ball centre
	/// touches at contact. Intersecting it with the centre line gives the contact centre.
	/// </summary>
	Vector2 GetBallCollindingCenterPoint(Ray2D ray, Vector2 pntA, Vector2 pntB, Vector2 normalVec) { // get intersection A with length ballRadius
		Vector2 crossPnt = (pntA + pntB) / 2f;
		Vector2 objA1st;
		Vector2 objA2nd;
		// When both hits are below -5.4, the contact line is the fixed horizontal line y = -5.4
		// rather than the offset surface.
		if (pntA.y < (-5.4f) && pntB.y < (-5.4f)) {
			objA1st = new Vector2(1f, -5.4f);
			objA2nd = new Vector2(0f, -5.4f);
		}
		else {
			objA1st = pntA + normalVec * ballRadius;
			objA2nd = pntB + normalVec * ballRadius;
		}
		bool got;
		return GetIntersectionPointCoordinates(ray.origin, crossPnt,
			objA1st, objA2nd, out got);
	}

	/// <summary>
	/// Offsets the hit point by one radius along the normal and draws the tangent through it.
	/// Intersecting that with the start-to-hit line gives where the centre is one radius off the
	/// surface. Example: start (0,0), hit (0,3), normal (0,-1) gives (0,2.8).
	/// </summary>
	Vector2 GetBallCollindingCenterPointOnVertex(Vector2 pntStart, Vector2 pntHit, Vector2 normalHit) { 
		Vector2 objA1st = pntHit + normalHit * ballRadius;
		Vector2 objA2nd = objA1st + new Vector2(normalHit.y, -normalHit.x);
		bool got;
		return GetIntersectionPointCoordinates(pntStart, pntHit,
			objA1st, objA2nd, out got);
	}

	/// <summary>
	/// Extends the nearer side ray's surface along its tangent and finds where the farther side ray
	/// would meet it. That point and the near hit then form the surface segment for
	/// GetBallCollindingCenterPoint.
	/// </summary>
	Vector2 GetBallCollindingCenterPointIn2Obj(Ray2D ray, Vector2 startPntFar, RaycastHit2D hitFar, RaycastHit2D hitNear) { //get Point near vertex
		Vector2 objA2nd = hitNear.point + new Vector2(-hitNear.normal.y, hitNear.normal.x);
		bool got;
		Vector2 objHit = GetIntersectionPointCoordinates(startPntFar, hitFar.point,
			hitNear.point, objA2nd, out got);
		return GetBallCollindingCenterPoint(ray, objHit, hitNear.point, hitNear.normal);
	}

	public void SetPaused(bool _value) {
		paused = _value;
	}

	/// <summary>
	/// Pauses at once; the coroutine turns the ball toward the shooter after 0.3 s and then resumes
	/// it.
	/// </summary>
	public void JumpToShooter(Vector3 shooterPos) {
		paused = true;
		StartCoroutine(JumpToShooterAfterPause(shooterPos));
	}

	IEnumerator JumpToShooterAfterPause(Vector3 shooterPos) {
		yield return new WaitForSeconds(.3f);
		Vector3 newDir = shooterPos - transform.position;
		transform.up = newDir;
		// Using the bottom wall as the target makes FixedUpdate snap the ball onto shooterPos and
		// call BallOut once it passes that point, with no reflection.
		colliderObj = wallBtm;
		collidingPoint = shooterPos;
		collCheckX = Mathf.Abs(newDir.x) > Mathf.Abs(newDir.y);
		if (collCheckX) {
			collCheckInc = newDir.x > 0f;
		}
		else {
			collCheckInc = newDir.y > 0f;
		}
		speed = 30f;
		paused = false;
	}

	/// <summary>
	/// The shooter becomes the target, so FixedUpdate destroys the ball once it crosses the
	/// shooter's x. Only x is compared, since collCheckX is forced true.
	/// </summary>
	public void WalkSideToShooter() {
		colliderObj = bShooter;
		collidingPoint = bShooter.transform.position;
		collCheckX = true;
		if (collidingPoint.x >= transform.position.x) {
			transform.up = Vector3.right;
			collCheckInc = true;
		}
		else {
			transform.up = Vector3.left;
			collCheckInc = false;
		}
	}

	/// <summary>
	/// Returns the perpendicular distance from the point to the line through rayStartPnt and
	/// rayHitPnt. It intersects that line with a line through the point along the ray's
	/// perpendicular. With checkDir, a point not ahead of the start returns 999, which the callers
	/// read as no hit because they require below 990.
	/// </summary>
	float checkDistDirRayAndPoint(Ray2D ray, Vector2 rayStartPnt, Vector2 rayHitPnt, float pntX, float pntY, bool checkDir) {
		Vector2 chkPnt = new Vector2(pntX, pntY);
		if (checkDir) {
			if (Vector2.Dot(chkPnt - rayStartPnt, ray.direction) <= 0f)
				return 999f;
		}
		Vector2 chkPnt2 = new Vector2(pntX + ray.direction.y, pntY - ray.direction.x);

        bool got;
        Vector2 ptBtoLine = GetIntersectionPointCoordinates(rayStartPnt, rayHitPnt, chkPnt, chkPnt2, out got);
		return Vector2.Distance(ptBtoLine, chkPnt);
	}

	/// <summary>
	/// Walks the ray through whole-number grid coordinates along its dominant axis. At each step it
	/// checks the two cells either side of the line and sets colliderGem to the nearest gem within
	/// reach.
	/// </summary>
	void DetectGemByRay(Ray2D ray, Vector2 rayStartPnt, Vector2 rayHitPnt, float maxDist) {
		if (stageMgrScript.GetNumOfGems() == 0)
			return;
		if (colliderGem != null)
			return;
		int startX = Mathf.RoundToInt(rayStartPnt.x);
		int startY = Mathf.RoundToInt(rayStartPnt.y);
		int finalX = Mathf.RoundToInt(rayHitPnt.x);
		int finalY = Mathf.RoundToInt(rayHitPnt.y);
		// Stepping along the larger direction component keeps the other coordinate's change per
		// step at most 1, so the floor and ceiling cells cover the line.
		if (Mathf.Abs(ray.direction.x) > Mathf.Abs(ray.direction.y)) { //This line is nearer.
			int incX = (startX > finalX) ? -1 : 1;
			int sign = (startY > finalY) ? -1 : 1;
			for(int x = startX ; ; x += incX) {
				// The other coordinate follows from the slope, with the sign taken from start
				// toward hit. Example: start (0.3,0.1), direction (0.8,0.6), x = 1 gives y = 0.1 +
				// 0.7*0.75 = 0.625, so rows 0 and 1 are checked.
				float y = rayStartPnt.y + Mathf.Abs((x - rayStartPnt.x) * ray.direction.y / ray.direction.x) * sign;
				float dist1 = Vector2.Distance(rayStartPnt, new Vector2(x, y));
				// Callers pass the nearer side-ray hit distance (or 15 after a gem is touched), so
				// gems beyond the ball's next contact are ignored.
				if (dist1 > maxDist)
					return;
				float distH = 999f;
				float distL = 999f;
				int blkInfo;
				int yIdx = Mathf.FloorToInt(y);
				GameObject gemL = stageMgrScript.getCellInfo(x, yIdx, out blkInfo);
				// Only cells whose info value exceeds 20 are considered. The direction check runs
				// only in the first column, where a cell may lie behind the start.
				if (blkInfo > 20) {
					float rayToPntDist = checkDistDirRayAndPoint(ray, rayStartPnt, rayHitPnt, x, yIdx, x == startX);
					// A cell counts when the ray passes within 0.22 + 0.2 = 0.42 of its grid
					// point.
					if (rayToPntDist < (0.22f + ballRadius)) {
						distL = Vector2.Distance(rayStartPnt, new Vector2(x, yIdx));
					}
				}
				yIdx = Mathf.CeilToInt(y);
				GameObject gemH = stageMgrScript.getCellInfo(x, yIdx, out blkInfo);
				if (blkInfo > 20) {
					float rayToPntDist = checkDistDirRayAndPoint(ray, rayStartPnt, rayHitPnt, x, yIdx, x == startX);
					if (rayToPntDist < (0.22f + ballRadius)) {
						distH = Vector2.Distance(rayStartPnt, new Vector2(x, yIdx));
					}
				}
				// The nearer candidate wins and a tie goes to the lower cell; 999 marks a side
				// with no candidate.
				if (distL <= distH && distL < 990f) {
					colliderGem = gemL;
					return;
				}
				else if (distH < distL && distH < 990f) {
					colliderGem = gemH;
					return;
				}
				else if (x == finalX)
					return;
			}
		}
		else {
			int sign = (startY > finalY) ? -1 : 1;
			int incSign = (startX > finalX) ? -1 : 1;
			for(int y = startY ; ; y += sign) {
				float x = rayStartPnt.x + Mathf.Abs((y - rayStartPnt.y) * ray.direction.x / ray.direction.y) * incSign;
				float dist1 = Vector2.Distance(rayStartPnt, new Vector2(x, y));
				if (dist1 > maxDist)
					return;
				float distH = 999f;
				float distL = 999f;
				int blkInfo;
				int xIdx = Mathf.FloorToInt(x);
				GameObject gemL = stageMgrScript.getCellInfo(xIdx, y, out blkInfo);
				if (blkInfo > 20) {
					float rayToPntDist = checkDistDirRayAndPoint(ray, rayStartPnt, rayHitPnt, xIdx, y, y == startY);
					if (rayToPntDist < (0.22f + ballRadius)) {
						distL = Vector2.Distance(rayStartPnt, new Vector2(xIdx, y));
					}
				}
				xIdx = Mathf.CeilToInt(x);
				GameObject gemH = stageMgrScript.getCellInfo(xIdx, y, out blkInfo);
				if (blkInfo > 20) {
					float rayToPntDist = checkDistDirRayAndPoint(ray, rayStartPnt, rayHitPnt, xIdx, y, y == startY);
					if (rayToPntDist < (0.22f + ballRadius)) {
						distH = Vector2.Distance(rayStartPnt, new Vector2(xIdx, y));
					}
				}
				if (distL <= distH && distL < 990f) {
					colliderGem = gemL;
					return;
				}
				else if (distH < distL && distH < 990f) {
					colliderGem = gemH;
					return;
				}
				else if (y == finalY)
					return;
			}
		}
	}

	/// <summary>
	/// Tests whether two side-ray hits lie on one straight surface. Mode 1 needs equal y and x
	/// centres at most 1.01 apart, and mode 2 the same with axes swapped. Mode 3 needs both
	/// collider names to start with 'T' and share the character at index 3, with their offset
	/// perpendicular to hitA's normal. It returns the mode on success and 0 otherwise.
	/// </summary>
	int check2hitObjInline(RaycastHit2D hitA, RaycastHit2D hitB, int how) { //how 0: fail, 1: horizontal, 2:vertical, 3:same triangle A/B
		if (how == 1) {
			if (Mathf.Abs(hitA.transform.position.y - hitB.transform.position.y) > floatTolerance)
				return 0;
			if (Mathf.Abs(hitA.transform.position.x - hitB.transform.position.x) > 1.01f)
				return 0;
			return 1;
		}
		else if (how == 2) {
			if (Mathf.Abs(hitA.transform.position.x - hitB.transform.position.x) > floatTolerance)
				return 0;
			if (Mathf.Abs(hitA.transform.position.y - hitB.transform.position.y) > 1.01f)
				return 0;
			return 2;
		}
		else if (how == 3) {
			if (hitA.collider.name[0] != 'T' || hitB.collider.name[0] != 'T')
				return 0;
			if (hitA.collider.name[3] != hitB.collider.name[3])
				return 0;
			Vector2 way = hitA.transform.position - hitB.transform.position;
			if (Mathf.Abs(Vector2.Dot(way, hitA.normal)) < floatTolerance)
				return 3;
			else
				return 0;
		}
		return 0;
	}

	/// <summary>
	/// Decides whether the centre-ray hit can be used as the contact (1) or not (0). If the centre
	/// hit another collider than the nearer side hit, it must lie no farther than the farther side
	/// hit and within 0.4 of the nearer one. Then an axis-aligned normal passes. For a 'T'
	/// collider, the normal must point into the diagonal quadrant named by character 3, with both
	/// components beyond 0.7, which is about 45 degrees.
	/// </summary>
	int checkHitOrgInBigLine(RaycastHit2D hitOrg, RaycastHit2D hitA, RaycastHit2D hitB) {
		RaycastHit2D hitNear = (hitA.distance < hitB.distance) ? hitA : hitB;
		if (hitOrg.collider != hitNear.collider) {
			if (hitA.distance < hitB.distance) {
				if (hitOrg.distance > hitB.distance)
					return 0;
				if ((hitOrg.distance - hitA.distance) > ballRadius * 2f)
					return 0;
			}
			else {
				if (hitOrg.distance > hitA.distance)
					return 0;
				if ((hitOrg.distance - hitB.distance) > ballRadius * 2f)
					return 0;
			}
		}
		if (Mathf.Abs(hitOrg.normal.x) < floatTolerance || Mathf.Abs(hitOrg.normal.y) < floatTolerance)
			return 1; //same side
		if (hitOrg.collider.name[0] != 'T') // not block triangle
			return 0;
		switch(hitOrg.collider.name[3]) {
			case '1':
				if (hitOrg.normal.x > 0.7f && hitOrg.normal.y < -0.7f)
					return 1;
				break;
			case '2':
				if (hitOrg.normal.x < -0.7f && hitOrg.normal.y < -0.7f)
					return 1;
				break;
			case '3':
				if (hitOrg.normal.x < -0.7f && hitOrg.normal.y > 0.7f)
					return 1;
				break;
			case '4':
				if (hitOrg.normal.x > 0.7f && hitOrg.normal.y > 0.7f)
					return 1;
				break;
		}
		return 0;
	}

	/// <summary>
	/// Recomputes colliderObj, collidingPoint, collidingReflectVec and the axis flags for the
	/// current heading. Every candidate contact is checked: it must lie ahead of the ball, inside
	/// the walls and outside block triangle areas. When a check fails, the value is still used and
	/// only logging is switched on.
	/// </summary>
	public void CheckRay(bool logOut = false) {
		Vector2 moveDir = transform.up;
		string strLog = angleToString(transform.eulerAngles.z)
							+ "@" + transform.position.x + "," + transform.position.y;
		theRay = new Ray2D(transform.position, moveDir);
		// orgA is offset to the right of the direction and orgB to the left; for direction (0,1)
		// they sit at x + 0.2 and x - 0.2.
		Vector2 orgA = new Vector2(theRay.direction.y, -theRay.direction.x) * ballRadius + (Vector2)transform.position;
		Vector2 orgB = new Vector2(-theRay.direction.y, theRay.direction.x) * ballRadius + (Vector2)transform.position;
		RaycastHit2D hitA = Physics2D.Raycast(orgA, theRay.direction, 15f);
		RaycastHit2D hitB = Physics2D.Raycast(orgB, theRay.direction, 15f);
		string strColA = (" ■A:" + hitA.collider.gameObject.name + hitA.point + "D" + hitA.distance);
		string strColB = (" ■B:" + hitB.collider.gameObject.name + hitB.point + "D" + hitB.distance);

		hitOrigin = Physics2D.Raycast(theRay.origin, theRay.direction, 15f);  //원점의 레이저
		DetectGemByRay(theRay, theRay.origin, hitOrigin.point, Mathf.Min(hitA.distance, hitB.distance));

		//---- Above is just logout && colliderGem detect.
		Vector2 hitPosition = Vector2.zero;
		Vector2 vMid = hitA.point - hitB.point;
		// Both side rays meet the same collider with the same normal: a flat face, reflected about
		// that normal.
		if (hitA.collider == hitB.collider && hitA.normal == hitB.normal) {	//1차원 case 1
			hitPosition = GetBallCollindingCenterPoint(theRay, hitA.point, hitB.point, hitB.normal);
			Vector2 movePathA = hitPosition - theRay.origin;
			float dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
			collidingReflectVec = Vector2.Reflect(moveDir, hitA.normal);
			colliderObj = hitA.collider.gameObject;
			if (dotResA < 0 || (!IsPointWallInside(hitPosition) || stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) != 0)) {
				Debug.Log("★ptnColl invalid in one obj");
				logOut = true;
			}
		}
		else if ((hitA.normal == hitB.normal)
					&& (Mathf.Abs(Vector2.Dot(vMid, hitA.normal)) < floatTolerance)
					&& (((hitA.normal.x < floatTolerance)
						&& (check2hitObjInline(hitA, hitB, 1) == 1))
						|| ((hitA.normal.y < floatTolerance)
						&& (check2hitObjInline(hitA, hitB, 2) == 2))
						|| (check2hitObjInline(hitA, hitB, 3) == 3)) ) { //1차원 case 3
			hitPosition = GetBallCollindingCenterPoint(theRay, hitA.point, hitB.point, hitB.normal);
			Vector2 movePathA = hitPosition - theRay.origin;
			float dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
			collidingReflectVec = Vector2.Reflect(moveDir, hitA.normal);
			colliderObj = (hitA.distance < hitB.distance) ? hitA.collider.gameObject : hitB.collider.gameObject;
			if (dotResA < 0 || (!IsPointWallInside(hitPosition) || stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) != 0)) {
				Debug.Log("★ptnColl invalid in two obj inline");
				logOut = true;
			}
		}
		else { // 1차원 case 2
			bool gotCase = false;
			Vector2 ptCrossA = Vector2.zero;
			Vector2 vHitA = Vector2.zero;
			// The centre ray is tried first when it hits before both side rays or
			// checkHitOrgInBigLine accepts it. A nonzero checkHitCrack result supplies a
			// substitute contact point and normal through the ref arguments.
			if ((hitOrigin.distance < hitA.distance && hitOrigin.distance < hitB.distance)
				|| (checkHitOrgInBigLine(hitOrigin, hitA, hitB) == 1) ) {
				int crack = stageMgrScript.checkHitCrack(hitOrigin, theRay.origin, hitOrigin.point, ref ptCrossA, ref vHitA);
				if (crack == 0) {
					hitPosition = GetBallCollindingCenterPointOnVertex(theRay.origin, hitOrigin.point, hitOrigin.normal);
					Vector2 movePathA = hitPosition - theRay.origin;
					float dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
					if (dotResA >= 0f && IsPointWallInside(hitPosition) && stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) == 0) {
						collidingReflectVec = Vector2.Reflect(moveDir, hitOrigin.normal);
						colliderObj = hitOrigin.collider.gameObject;
						gotCase = true;
					}
				}
				else {
					hitPosition = GetBallCollindingCenterPointOnVertex(theRay.origin, ptCrossA, vHitA);
					Vector2 movePathA = hitPosition - theRay.origin;
					float dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
					if (dotResA >= 0f && IsPointWallInside(hitPosition) && stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) == 0) {
						collidingReflectVec = Vector2.Reflect(moveDir, vHitA);
						colliderObj = hitOrigin.collider.gameObject;
						gotCase = true;
					}
				}
			}
			// Otherwise the nearer side hit becomes the contact, with the farther side ray
			// extending its surface.
			if (!gotCase) {
				bool got2Obj = false;
				float distDiff = Mathf.Abs(hitA.distance - hitB.distance);
				// Side distances within 0.06 (0.3 times the radius) of each other count as hitting
				// two objects at once.
				if (distDiff < (ballRadius * 0.3f)) {
					got2Obj = true;
				}
				
				// hitB is nearer here. If the estimate from B's surface fails the checks, it is
				// recomputed from A's surface and reflected off A; that result is kept even if it
				// also fails.
				if (hitA.distance > hitB.distance) {
					int crack = stageMgrScript.checkHitCrack(hitB, theRay.origin, hitOrigin.point, ref ptCrossA, ref vHitA);
					if (crack == 0) {
						hitPosition = GetBallCollindingCenterPointIn2Obj(theRay, orgA, hitA, hitB);
						Vector2 movePathA = hitPosition - theRay.origin;
						float dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
						if (dotResA < 0f || (!IsPointWallInside(hitPosition) || stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) != 0) ) {
							hitPosition = GetBallCollindingCenterPointIn2Obj(theRay, orgB, hitB, hitA);
							movePathA = hitPosition - theRay.origin;
							dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
							collidingReflectVec = Vector2.Reflect(moveDir, hitA.normal);
							colliderObj = hitA.collider.gameObject;
							if (dotResA < 0f || (!IsPointWallInside(hitPosition) || stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) != 0) ) {
								Debug.Log("★Opps AGAIN B !! Pnt:" + hitPosition.x + "," + hitPosition.y + ", dot_res " + dotResA);
								logOut = true;
							}
						}
						else {
							collidingReflectVec = Vector2.Reflect(moveDir, hitB.normal);
							colliderObj = hitB.collider.gameObject;
						}
					}
					else {
						hitPosition = GetBallCollindingCenterPointOnVertex(theRay.origin, ptCrossA, vHitA);
						Vector2 movePathA = hitPosition - theRay.origin;
						float dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
						if (dotResA < 0f || (!IsPointWallInside(hitPosition) || stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) != 0) ) {
							Debug.Log("★ptnColl invalid in B calc. Pnt:" + hitPosition.x + "," + hitPosition.y + ", dot_res " + dotResA);
							logOut = true;
						}
						collidingReflectVec = Vector2.Reflect(moveDir, vHitA);
						colliderObj = hitB.collider.gameObject;
					}
				}
				else {
					// Mirror of the branch above, with hitA as the nearer side.
					int crack = stageMgrScript.checkHitCrack(hitA, theRay.origin, hitOrigin.point, ref ptCrossA, ref vHitA);
					if (crack == 0) {
						hitPosition = GetBallCollindingCenterPointIn2Obj(theRay, orgB, hitB, hitA);
						Vector2 movePathA = hitPosition - theRay.origin;
						float dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
						if (dotResA < 0f || (!IsPointWallInside(hitPosition) || stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) != 0) ) {
							hitPosition = GetBallCollindingCenterPointIn2Obj(theRay, orgA, hitA, hitB);
							movePathA = hitPosition - theRay.origin;
							dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
							collidingReflectVec = Vector2.Reflect(moveDir, hitB.normal);
							colliderObj = hitB.collider.gameObject;
							if (dotResA < 0f || (!IsPointWallInside(hitPosition) || stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) != 0) ) {
								Debug.Log("★Opps AGAIN A !! Pnt:" + hitPosition.x + "," + hitPosition.y + ", dot_res " + dotResA);
								logOut = true;
							}
						}
						else {
							collidingReflectVec = Vector2.Reflect(moveDir, hitA.normal);
							colliderObj = hitA.collider.gameObject;
						}
					}
					else {
						hitPosition = GetBallCollindingCenterPointOnVertex(theRay.origin, ptCrossA, vHitA);
						Vector2 movePathA = hitPosition - theRay.origin;
						float dotResA = Vector2.Dot(theRay.direction, movePathA.normalized);
						if (dotResA < 0f || (!IsPointWallInside(hitPosition) || stageMgrScript.checkPosInBlockTriArea(hitPosition.x, hitPosition.y) != 0) ) {
							Debug.Log("★ptnColl invalid in A calc. Pnt:" + hitPosition.x + "," + hitPosition.y + ", dot_res " + dotResA);
							logOut = true;
						}
						collidingReflectVec = Vector2.Reflect(moveDir, vHitA);
						colliderObj = hitA.collider.gameObject;
					}
				}
				if (got2Obj) {
					if (colliderObj == hitA.collider.gameObject)
						colliderObjAnother = hitB.collider.gameObject;
					else
						colliderObjAnother = hitA.collider.gameObject;
				}
			}	
		}
		// Contact points are never placed below y = -5.4, the same line
		// GetBallCollindingCenterPoint uses near the bottom.
		if (hitPosition.y < (-5.4f))
			hitPosition = new Vector2(hitPosition.x, -5.4f);
		// Targets whose name starts with 'B' or 'T', or has 'b' at index 4, are registered with
		// their BlockBase. FixedUpdate calls RemoveBall when the ball reaches them or leaves for a
		// mine.
		if (colliderObj.name[0] == 'B' || colliderObj.name[0] == 'T' || colliderObj.name[4] == 'b') {
			BlockBase targetBlock = colliderObj.GetComponent<BlockBase>();
			if (targetBlock == null) {
				Debug.Log("BlockBase script not exist. collider:" + colliderObj.name);
			}
			else {
				targetBlock.AddBall(this.gameObject);
			}
		}

		collidingPoint = hitPosition;
		// The dominant axis makes the pass test sensitive. Example: direction (0.6,0.8) compares
		// y, rising, so contact fires once y exceeds collidingPoint.y.
		collCheckX = Mathf.Abs(moveDir.x) > Mathf.Abs(moveDir.y);
		if (collCheckX) {
			collCheckInc = moveDir.x > 0f;
		}
		else {
			collCheckInc = moveDir.y > 0f;
		}
		
		string strColl = " ●" + hitPosition;
		if (logOut)
			Debug.Log(strLog + strColA + strColB + strColl);
	}

	/// <summary>
	/// Carries the distance moved past the contact onto the reflected direction. Example: contact
	/// (0,5), new position (0,5.3), reflection (0,-1) gives (0,4.7). If the result leaves the
	/// radius-shrunk field or falls in a block triangle area, the ball stops at the contact point.
	/// </summary>
	Vector2 ReflectedPoint(Vector2 oldPos, Vector2 newPos) {
		float distByReflect = Vector2.Distance(newPos, collidingPoint);
		Vector2 retPoint = collidingPoint + collidingReflectVec * distByReflect;
		if (retPoint.x < -4.5f + ballRadius)
			return collidingPoint;
		if (retPoint.x > 4.5f - ballRadius)
			return collidingPoint;
		if (retPoint.y < -5.6f + ballRadius)
			return collidingPoint;
		if (retPoint.y > 5.6f - ballRadius)
			return collidingPoint;
		int isInside = stageMgrScript.checkPosInBlockTriArea(retPoint.x, retPoint.y);
		if (isInside > 0)
			return collidingPoint;
		return retPoint;
	}

	void Start() {
		bShooter = GameObject.Find("Shooter");
		bShooterScript = bShooter.GetComponent<BallShooter>();
		stageMgr = GameObject.Find("StageManager");
		stageMgrScript = stageMgr.GetComponent<StageManager>();
		wallBtm = GameObject.Find("WallBottom");
		wallUp = GameObject.Find("WallUp");
		wallRight = GameObject.Find("WallRight");
		wallLeft = GameObject.Find("WallLeft");
		wUpScript = wallUp.GetComponent<WallUp>();
		wRightScript = wallRight.GetComponent<WallRight>();
		wLeftScript = wallLeft.GetComponent<WallLeft>();
		// The initial prediction is logged only for the shooter's first shot.
		CheckRay(bShooterScript.Is1stShot());
	}

	/// <summary>
	/// Draws an angle from 275 to 445 degrees and wraps it into 0 to 360, so it covers 85 degrees
	/// either side of straight up. The returned direction (-sin, cos) therefore always has a
	/// positive y component.
	/// </summary>
	Vector3 randomAngle() {
		float newAngle = Random.Range(275f, 445f);
		if (newAngle >= 360f)
			newAngle -= 360f;
		return new Vector3(
				-Mathf.Sin(newAngle * 3.1416f / 180f),
				Mathf.Cos(newAngle * 3.1416f / 180f),
				-0.02f
			);
	}
	
	void FixedUpdate()
	{
		// frameCnt is the ball's own, so every ball checks its position once every ten steps.
		frameCnt++;
		if (paused)
			return;
		bool isCollided = false;
		bool isCollidedGem = false;
		Vector3 oldPos = transform.position;
		// In FixedUpdate, Time.deltaTime returns the fixed step, so each step moves speed times
		// that step along transform.up.
		transform.position += transform.up * Time.deltaTime * speed;
		// Without a target, the move is undone and a prediction is made before moving again.
		if (colliderObj == null) {
			transform.position = oldPos;
			CheckRay();
			return;
		}
		if (collCheckX) {
			if (collCheckInc) {
				if (transform.position.x > collidingPoint.x)
					isCollided = true;
				if (colliderGem) {
					if (transform.position.x > colliderGem.transform.position.x)
						isCollidedGem = true;
				}
			}
			else {
				if (transform.position.x < collidingPoint.x)
					isCollided = true;
				if (colliderGem) {
					if (transform.position.x < colliderGem.transform.position.x)
						isCollidedGem = true;
				}
			}
		}
		else {
			if (collCheckInc) {
				if (transform.position.y > collidingPoint.y)
					isCollided = true;
				if (colliderGem) {
					if (transform.position.y > colliderGem.transform.position.y)
						isCollidedGem = true;
				}
			}
			else {
				if (transform.position.y < collidingPoint.y)
					isCollided = true;
				if (colliderGem) {
					if (transform.position.y < colliderGem.transform.position.y)
						isCollidedGem = true;
				}
		}
		}

		// The gem is reached using the same axis test as the contact, but against the gem's own
		// position.
		if (isCollidedGem) {
			GemBase gb = colliderGem.GetComponent<GemBase>();
			gb.BallTouchMe();
			// This gem cancels the current block contact and sends the ball off in a random upward
			// direction, then re-predicts everything.
			if (colliderGem.name[7] == 'a') { //mine
				if (colliderObj.name[0] == 'B' || colliderObj.name[0] == 'T' || colliderObj.name[4] == 'b')
					colliderObj.GetComponent<BlockBase>().RemoveBall(this.gameObject);
				transform.up = randomAngle();
				colliderGem = null;
				CheckRay();
				return;
			}
			stageMgrScript.GemTouched(colliderGem);
			colliderGem = null;
			// Looks for the next gem from the current position toward the previous centre-ray hit.
			DetectGemByRay(theRay, transform.position, hitOrigin.point, 15f);
		}

		if (isCollided) {
			// The bottom wall ends the ball's travel: it is snapped onto the contact point and
			// handed to the shooter without reflecting.
			if (colliderObj == wallBtm) {
				transform.position = collidingPoint;
				bShooterScript.BallOut(this.gameObject);
				return;
			}
			else if (colliderObj == bShooter) {
				Destroy(gameObject);
				return;
			}
			else if (colliderObj == wallUp) {
				wUpScript.Wave();
			}
			else if (colliderObj == wallLeft) {
				wLeftScript.Wave();
			}
			else if (colliderObj == wallRight) {
				wRightScript.Wave();
			}
			if (colliderObj.name[0] == 'B' || colliderObj.name[0] == 'T' || colliderObj.name[4] == 'b') { //block이거나 bonus penalty
				BlockBase targetBlock = colliderObj.GetComponent<BlockBase>();
				targetBlock.RemoveBall(this.gameObject);
				targetBlock.GotDamage(false);
			}
			// This must come before CheckRay, because it reads collidingPoint and
			// collidingReflectVec from the contact just reached, which CheckRay then overwrites.
			transform.position = ReflectedPoint(oldPos, transform.position);
			transform.up = collidingReflectVec;
			CheckRay();
		}
		// Every tenth step, a ball found beyond limits wider than the play field is handed back to
		// the shooter.
		if ((frameCnt % 10) == 0) {
			if (transform.position.x < -4.5f || transform.position.x > 4.5f
						|| transform.position.y < -6f || transform.position.y > 6.6f) {
				Debug.Log("★★invalid pos:" + transform.position.x + "," + transform.position.y + ". up:" + transform.up);
				bShooterScript.BallOut(this.gameObject);
			}
		}
	}
}
