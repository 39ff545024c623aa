using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Runs a stage of the Game scene: lays it out from Resources/stage/n, keeps the cell grid of
/// x -4..4 and y -5..5, the turn status, score and stars, and moves the blocks down after a shot.
/// </summary>
public class StageManager : MonoBehaviour {

	enum Status { Ready, Shooting, ShotEnd, Clear, Fail, Quit }

	public GameObject block;
	public GameObject tri1;
	public GameObject tri2;
	public GameObject tri3;
	public GameObject tri4;
	public GameObject bombBlock;
	public GameObject gemBall;
	public GameObject mineBlast;
	public GameObject floatingScore;
	public GameObject bottomA;
	public GameObject bottomB;

	GameObject bShooter;
	BallShooter bShooterScript;
	SharedData sharedData;
	PopupMenu popupMenu;
	Sprite scoreSprite;

	// Cells by [x + 4, y + 5]. Codes: 1 block, 2-5 Tri1-Tri4, 6 bomb, 21 ball gem, 22 mine; a
	// touched ball gem keeps its object with code 0 until the turn ends.
	GameObject[,] cellObjs = new GameObject[9, 11];
	int[,] cellInfos = new int[9, 11];

	Status currStatus;
	bool paused;
	int stage;
	int turns3Star;
	int turns2Star;
	int numOfTurns;
	int score;
	float shotTime;
	float nextSpeedUp;

	void Start() {
		bShooter = GameObject.Find("Shooter");
		bShooterScript = bShooter.GetComponent<BallShooter>();
		sharedData = FindObjectOfType<SharedData>();
		popupMenu = GameObject.Find("MenuManager").GetComponent<PopupMenu>();
		scoreSprite = Resources.Load<Sprite>("sprite/score");
		stage = sharedData.getStageNum();
		SetupStage();
	}

	/// <summary>
	/// Line 1 is "balls turns3 turns2"; then a line a row from y 5 down, nine tokens for x -4..4:
	/// 0 empty, code:life for blocks, 21 or 22 for gems. Block sprites scale to the largest life.
	/// </summary>
	void SetupStage() {
		string[] lines = Resources.Load<TextAsset>("stage/" + stage).text.Split('\n');
		string[] head = lines[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		List<int[]> cells = new List<int[]>();
		int maxLife = 0;
		for (int row = 1; row < lines.Length; row++) {
			string[] tokens = lines[row].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			for (int col = 0; col < tokens.Length; col++) {
				string[] cell = tokens[col].Split(':');
				int life = cell.Length > 1 ? int.Parse(cell[1]) : 0;
				maxLife = Math.Max(maxLife, life);
				if (cell[0] != "0")
					cells.Add(new int[] { col - 4, 6 - row, int.Parse(cell[0]), life });
			}
		}
		foreach (int[] c in cells) {
			GameObject prefab = c[2] > 20 ? (c[2] == 21 ? gemBall : mineBlast) : new GameObject[] { block, tri1, tri2, tri3, tri4, bombBlock }[c[2] - 1];
			GameObject obj = Instantiate(prefab, new Vector3(c[0], c[1], 0f), Quaternion.identity);
			if (c[2] < 20)
				obj.GetComponent<BlockBase>().SetNumLife(c[3], maxLife);
			cellObjs[c[0] + 4, c[1] + 5] = obj;
			cellInfos[c[0] + 4, c[1] + 5] = c[2];
		}
		bShooterScript.SetNumOfBalls(int.Parse(head[0]));
		turns3Star = int.Parse(head[1]);
		turns2Star = int.Parse(head[2]);
		numOfTurns = 0;
		score = 0;
		currStatus = Status.Ready;
		bottomA.SetActive(true);
		bottomB.SetActive(false);
	}

	/// <summary>
	/// Long shots speed up: once a second from 10 s on, with the higher cap from 20 s on.
	/// </summary>
	void Update() {
		if ((currStatus != Status.Shooting && currStatus != Status.ShotEnd) || paused)
			return;
		shotTime += Time.deltaTime;
		if (shotTime >= nextSpeedUp) {
			nextSpeedUp += 1f;
			bShooterScript.SpeedUpBalls(shotTime >= 20f ? 2 : 1);
		}
	}

	/// <summary>
	/// Codes 1-6 are blocks: square, triangle or bomb.
	/// </summary>
	static bool IsBlock(int info) {
		return info >= 1 && info <= 6;
	}

	/// <summary>
	/// Null and 0 for an empty cell or one outside the grid.
	/// </summary>
	public GameObject getCellInfo(int x, int y, out int info) {
		info = 0;
		if (x < -4 || x > 4 || y < -5 || y > 5)
			return null;
		info = cellInfos[x + 4, y + 5];
		return cellObjs[x + 4, y + 5];
	}

	public int GetNumOfGems() {
		int count = 0;
		foreach (int info in cellInfos)
			if (info > 20)
				count++;
		return count;
	}

	/// <summary>
	/// The code of the block whose 0.9 square, or whose triangle half, holds the point; else 0.
	/// Tri1 fills the upper-left half, Tri2 the upper-right, Tri3 the lower-right, Tri4 the lower-left.
	/// </summary>
	public int checkPosInBlockTriArea(float x, float y) {
		int cx = Mathf.RoundToInt(x);
		int cy = Mathf.RoundToInt(y);
		float dx = x - cx;
		float dy = y - cy;
		int info;
		getCellInfo(cx, cy, out info);
		if (Mathf.Abs(dx) > 0.45f || Mathf.Abs(dy) > 0.45f)
			return 0;
		switch (info) {
			case 1:
			case 6:
				return info;
			case 2:
				return dy > dx ? info : 0;
			case 3:
				return dy > -dx ? info : 0;
			case 4:
				return dy < dx ? info : 0;
			case 5:
				return dy < -dx ? info : 0;
		}
		return 0;
	}

	/// <summary>
	/// A face with an axis normal whose neighbouring cell on that side holds a block lies inside the
	/// 0.1 crack between the two, where the ball cannot reach. The ball meets instead the outer face
	/// of the hit block that faces rayStart; point and normal are set to it and 1 is returned.
	/// </summary>
	public int checkHitCrack(RaycastHit2D hit, Vector2 rayStart, Vector2 rayEnd, ref Vector2 point, ref Vector2 normal) {
		Vector2 n = hit.normal;
		if (Mathf.Abs(n.x) < 0.999f && Mathf.Abs(n.y) < 0.999f)
			return 0;
		Vector2 center = hit.transform.position;
		int info;
		getCellInfo(Mathf.RoundToInt(center.x + n.x), Mathf.RoundToInt(center.y + n.y), out info);
		if (!IsBlock(info))
			return 0;
		Vector2 faceNormal;
		if (Mathf.Abs(n.x) > 0.5f)
			faceNormal = new Vector2(0f, rayStart.y < center.y ? -1f : 1f);
		else
			faceNormal = new Vector2(rayStart.x < center.x ? -1f : 1f, 0f);
		Vector2 facePoint = center + faceNormal * 0.45f;
		bool found;
		Vector2 cross = bShooterScript.GetIntersectionPointCoordinates(rayStart, rayEnd, facePoint, facePoint + new Vector2(faceNormal.y, -faceNormal.x), out found);
		if (!found)
			return 0;
		point = cross;
		normal = faceNormal;
		return 1;
	}

	public void CurrStatus_ShotStart() {
		if (currStatus != Status.Ready || paused) {
			bShooterScript.RemoveTrackBalls();
			return;
		}
		numOfTurns++;
		currStatus = Status.Shooting;
		shotTime = 0f;
		nextSpeedUp = 10f;
		bottomA.SetActive(false);
		bottomB.SetActive(true);
		bShooterScript.StartShooting();
	}

	/// <summary>
	/// All balls have left the shooter.
	/// </summary>
	public void CurrStatus_ShotEnd() {
		if (currStatus == Status.Shooting)
			currStatus = Status.ShotEnd;
	}

	public void CurrStatus_Paused(bool _paused) {
		paused = _paused;
	}

	public bool IsAnyPopup() {
		return popupMenu.IsAnyPopup();
	}

	public void BlockDie(Vector3 position) {
		int x = Mathf.RoundToInt(position.x);
		int y = Mathf.RoundToInt(position.y);
		cellObjs[x + 4, y + 5] = null;
		cellInfos[x + 4, y + 5] = 0;
		score += 10;
		GameObject scoreObj = Instantiate(floatingScore, position, Quaternion.identity);
		scoreObj.GetComponent<FloatingScore>().SetSprite(scoreSprite);
		foreach (int info in cellInfos)
			if (IsBlock(info))
				return;
		StageClear();
	}

	/// <summary>
	/// 3 stars within the stage's 3-star turns, 2 within its 2-star turns, else 1.
	/// </summary>
	void StageClear() {
		currStatus = Status.Clear;
		int stars = numOfTurns <= turns3Star ? 3 : (numOfTurns <= turns2Star ? 2 : 1);
		score += 100 * stars;
		int savedStars = 0;
		if (score > sharedData.GetScore(stage, ref savedStars))
			sharedData.SaveScore(stage, score, stars);
		sharedData.SaveLast(stage);
		bShooterScript.StopShootingAndWithdrawBalls();
		popupMenu.ShowStageClear(stage, stars);
	}

	public void BlockBombed(GameObject bomb) {
		int bx = Mathf.RoundToInt(bomb.transform.position.x);
		int by = Mathf.RoundToInt(bomb.transform.position.y);
		for (int x = bx - 1; x <= bx + 1; x++) {
			for (int y = by - 1; y <= by + 1; y++) {
				int info;
				GameObject obj = getCellInfo(x, y, out info);
				if ((x != bx || y != by) && IsBlock(info))
					obj.GetComponent<BlockBase>().GotDamage(true);
			}
		}
	}

	/// <summary>
	/// A ball gem adds a ball once: its cell is emptied so no other ball takes it.
	/// </summary>
	public void GemTouched(GameObject gem) {
		int x = Mathf.RoundToInt(gem.transform.position.x);
		int y = Mathf.RoundToInt(gem.transform.position.y);
		int info;
		getCellInfo(x, y, out info);
		if (info != 21)
			return;
		bShooterScript.AddBalls(1);
		cellInfos[x + 4, y + 5] = 0;
	}

	/// <summary>
	/// Ends the turn: used gems go, the rest move down a row; a block on the bottom row fails the
	/// stage.
	/// </summary>
	public void BlocksDown() {
		if (currStatus != Status.Shooting && currStatus != Status.ShotEnd)
			return;
		bool reachedBottom = false;
		for (int y = -4; y <= 5; y++) {
			for (int x = -4; x <= 4; x++) {
				GameObject obj = cellObjs[x + 4, y + 5];
				if (obj == null)
					continue;
				GemBase gem = obj.GetComponent<GemBase>();
				int info = cellInfos[x + 4, y + 5];
				cellObjs[x + 4, y + 5] = null;
				cellInfos[x + 4, y + 5] = 0;
				if (gem != null && (gem.IsUsed() || y - 1 == -5)) {
					Destroy(obj);
					continue;
				}
				obj.transform.position = new Vector3(x, y - 1, obj.transform.position.z);
				cellObjs[x + 4, y + 4] = obj;
				cellInfos[x + 4, y + 4] = info;
				if (y - 1 == -5)
					reachedBottom = true;
			}
		}
		bShooterScript.AddBalls(0);
		if (reachedBottom) {
			currStatus = Status.Fail;
			popupMenu.ShowStageFail(stage);
		}
		else {
			currStatus = Status.Ready;
			bottomA.SetActive(true);
			bottomB.SetActive(false);
		}
	}

	public void PlayBlockTouchSound() {
		AudioManager.Instance.PlayFX("touch");
	}

	public void PlayResultClearSound() {
		AudioManager.Instance.PlayFX("clear");
	}

	public void PlayResultFailSound() {
		AudioManager.Instance.PlayFX("fail");
	}

	public int GetSelectedStage() {
		return stage;
	}

	/// <summary>
	/// Whole days since "InstallDate", which is set to today when missing.
	/// </summary>
	public int GetPassedDaysSinceInstall() {
		if (!PlayerPrefs.HasKey("InstallDate"))
			PlayerPrefs.SetString("InstallDate", DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		DateTime installDate = DateTime.ParseExact(PlayerPrefs.GetString("InstallDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
		return (int)(DateTime.Today - installDate).TotalDays;
	}

	public void Restart() {
		foreach (GameObject obj in cellObjs)
			if (obj != null)
				Destroy(obj);
		cellObjs = new GameObject[9, 11];
		cellInfos = new int[9, 11];
		popupMenu.DeactiveStageClear();
		paused = false;
		bShooterScript.EnableBallTrack();
		SetupStage();
	}

	/// <summary>
	/// The Lobby is loading: no turn ends from here on.
	/// </summary>
	public void QuitPlay() {
		currStatus = Status.Quit;
	}
}
