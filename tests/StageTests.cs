/*
 * Plays stages in the Game scene through Host's mouse and clock and checks the layout read from
 * each stage's file. Shots are aimed by dragging on the board or along the bottom slider, and the
 * tests follow how balls bounce and speed up and how bombs, gems, mines and triangle blocks act.
 * They also cover the clear, fail and pause flows and the files and helper calls these leave
 * behind. Cells are looked up through StageManager.getCellInfo and Lives, both keyed by
 * whole-number world positions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageTests : GameTest
{
	static string NumBalls()
	{
		return Find("NumBalls").GetComponent<TextMesh>().text;
	}

	static List<BallMover> Balls()
	{
		return Named("Ball(Clone)").Select(b => b.GetComponent<BallMover>()).ToList();
	}

	static int ShownStars()
	{
		// The active SkeletonGraphic objects are the stars shown on the result screen.
		return Host.SceneObjects.Count(go => go.activeInHierarchy && go.GetComponent<SkeletonGraphic>() != null);
	}

	/// <summary>Drags on the board to a world point and lets go there: a shot aimed at it.</summary>
	static void AimAt(float x, float y)
	{
		// Press and release fall on the target point itself, so the shot is aimed straight at it.
		Host.MouseDown(x, y);
		Host.Frame();
		Host.MouseMove(x, y);
		Host.Frame();
		Host.MouseUp(x, y);
		Host.Frame();
	}

	[Fact]
	public void StageIsLaidOutFromItsFile()
	{
		StageManager stage = ToGame(5);
		// Stage 5 starts with 12 balls and 16 blocks, and each asserted cell pairs its prefab with
		// the code getCellInfo hands back.
		Assert.Equal("x12", NumBalls());
		Assert.Equal(16, Lives().Count);
		int code;
		Assert.Equal(("BombBlock(Clone)", 6), (stage.getCellInfo(-2, 5, out code).name, code));
		Assert.Equal(("Tri3(Clone)", 4), (stage.getCellInfo(-3, 2, out code).name, code));
		Assert.Equal(("Tri4(Clone)", 5), (stage.getCellInfo(3, 2, out code).name, code));
		Assert.Equal(("Gem_Ball(Clone)", 21), (stage.getCellInfo(-1, 3, out code).name, code));
		Assert.Equal(("Mine_Blast(Clone)", 22), (stage.getCellInfo(0, 4, out code).name, code));
		Assert.Equal(3, stage.GetNumOfGems());
		Assert.Equal("3", Lives()[(-2, 5)]);
		Assert.Equal("09", stage.getCellInfo(-4, 5, out code).GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("10", stage.getCellInfo(0, 1, out code).GetComponent<SpriteRenderer>().sprite.name);
	}

	[Fact]
	public void BlockSpriteFollowsItsShareOfTheLargestLife()
	{
		StageManager stage = ToGame(5);
		int code;
		GameObject block = stage.getCellInfo(0, 1, out code);
		string[] sprites = new[] { 4, 5, 11 }.Select(life =>
		{
			// The sprite is picked again on each SetNumLife: lives 4, 5 and 11 give sprites 00, 04
			// and 10.
			block.GetComponent<BlockBase>().SetNumLife(life);
			return block.GetComponent<SpriteRenderer>().sprite.name;
		}).ToArray();
		Assert.Equal(new[] { "00", "04", "10" }, sprites);
	}

	[Fact]
	public void DraggingDrawsTheTrackWithItsBounceAndLettingGoOutsideCancels()
	{
		ToGame(1);
		// A drag that starts on the board draws track dots along the aim, one of them at y 5.4
		// where the track bounces.
		Host.MouseDown(0f, 0f);
		Host.Frame();
		Host.MouseMove(-1f, 0f);
		Host.Frame();
		Assert.Contains(Named("BallTrack(Clone)"), dot => Mathf.Abs(dot.transform.position.y - 5.4f) < 0.001f);
		// Letting go low on the board, at y -6, cancels the shot and removes the track.
		Host.MouseUp(-1f, -6f);
		Host.Frame();
		Assert.Empty(Named("BallTrack(Clone)"));
		// On the slider row the drag turns the shooter: x -0.9 gives (0.9 / 1.8) * 90 = 45
		// degrees, and DragBall follows to x -0.9.
		Host.MouseDown(0f, -6.5f);
		Host.Frame();
		Host.MouseMove(-0.9f, -6.5f);
		Host.Frame();
		Assert.Equal(45f, Find("Shooter").transform.eulerAngles.z, 3);
		Assert.Equal(-0.9f, Find("DragBall").transform.position.x, 3);
		Assert.NotEmpty(Named("BallTrack(Clone)"));
		// Letting go away from the slider row fires nothing: 0.2 seconds later there is no track
		// and no ball.
		Host.MouseUp(-0.9f, 0f);
		Host.Frame();
		Host.Run(0.2f);
		Assert.Empty(Named("BallTrack(Clone)"));
		Assert.Empty(Balls());
	}

	[Fact]
	public void ShotBouncesOffWallsAndBlocksAndThenTheBlocksMoveDown()
	{
		ToGame(1);
		// x -0.5 aims (0.5 / 1.8) * 90 = 25 degrees; 0.3 seconds in, 5 balls are out.
		Shoot(-0.5f);
		Host.Run(0.3f);
		Assert.Equal(5, Balls().Count);
		Host.Run(4f);
		// After the turn only blocks at (0, 4) and (0, 3) remain, a wall hit has played the left
		// wall's animation, the shooter sits between x 0.5 and 4.3, and BottomA is found again.
		Assert.Equal(new Dictionary<(int, int), string> { { (0, 4), "2" }, { (0, 3), "1" } }, Lives());
		Assert.True(Find("WallLeft").transform.GetChild(0).GetComponent<Animation>().playCount > 0);
		Assert.InRange(Find("Shooter").transform.position.x, 0.5f, 4.3f);
		Assert.NotNull(Find("BottomA"));
	}

	[Fact]
	public void BombClearsItsNeighboursAndABallGemAddsABall()
	{
		StageManager stage = ToGame(2);
		// The straight-up shot reaches the bomb, which within 0.6 seconds empties every cell of
		// the 3 by 3 square x -1 to 1, y 2 to 4.
		Shoot(0f);
		Host.Run(0.6f);
		int code;
		for (int x = -1; x <= 1; x++)
			for (int y = 2; y <= 4; y++)
				Assert.Null(stage.getCellInfo(x, y, out code));
		Host.Run(3f);
		// With the ball gem taken the count ends at x7 and no gems are left.
		Assert.Equal("x7", NumBalls());
		Assert.Equal(0, stage.GetNumOfGems());
	}

	[Fact]
	public void MineDeflectsWithoutAddingABallAndGoesAtTheTurnsEnd()
	{
		StageManager stage = ToGame(3);
		Shoot(0f);
		Host.Run(4f);
		int code;
		// The mine at (0, 2) is gone once the turn ends, while the count stays at x9.
		Assert.Null(stage.getCellInfo(0, 2, out code));
		Assert.Equal("x9", NumBalls());
		Assert.Empty(Named("Mine_Blast(Clone)"));
	}

	[Fact]
	public void TriangleAreasAreTheHalvesTheirNormalsFace()
	{
		StageManager stage = ToGame(3);
		// Each pair holds one point in the half a triangle's normal faces, which returns that
		// triangle's code, and one in the other half, which returns 0.
		Assert.Equal((2, 0), (stage.checkPosInBlockTriArea(-2.2f, 3.2f), stage.checkPosInBlockTriArea(-1.8f, 2.8f)));
		Assert.Equal((3, 0), (stage.checkPosInBlockTriArea(2.2f, 3.2f), stage.checkPosInBlockTriArea(1.8f, 2.8f)));
		Assert.Equal((4, 0), (stage.checkPosInBlockTriArea(4.2f, -0.2f), stage.checkPosInBlockTriArea(3.8f, 0.2f)));
		Assert.Equal((5, 0), (stage.checkPosInBlockTriArea(-4.2f, -0.2f), stage.checkPosInBlockTriArea(-3.8f, 0.2f)));
		Assert.Equal((1, 0), (stage.checkPosInBlockTriArea(0.4f, 5.4f), stage.checkPosInBlockTriArea(0.5f, 5f)));
		Assert.Equal(0, stage.checkPosInBlockTriArea(0f, 0f));
	}

	[Fact]
	public void HitInACrackMovesToTheOuterFaceFacingTheRay()
	{
		StageManager stage = ToGame(2);
		Vector2 point = Vector2.zero, normal = Vector2.zero;
		Vector2 start = new Vector2(-3.5f, 4f);
		// A nearly vertical ray meets a side face with normal (1, 0), inside the crack between two
		// blocks.
		RaycastHit2D hit = Physics2D.Raycast(start, new Vector2(-0.05f, 1f), 15f);
		Assert.Equal(new Vector2(1f, 0f), hit.normal);
		Assert.Equal(1, stage.checkHitCrack(hit, start, hit.point, ref point, ref normal));
		// The hit moves to the bottom face: the ray climbs 0.55 from y 4 to 4.55 and drifts -0.05
		// * 0.55 = -0.0275 in x, so x is -3.5275.
		Assert.Equal((new Vector2(0f, -1f), 4.55f, -3.5275f), (normal, point.y, point.x), new Near());
		start = new Vector2(-0.4f, 2.5f);
		hit = Physics2D.Raycast(start, new Vector2(-1f, 0.05f), 15f);
		Assert.Equal(new Vector2(0f, -1f), hit.normal);
		Assert.Equal(1, stage.checkHitCrack(hit, start, hit.point, ref point, ref normal));
		// Mirror case: going 0.15 left from x -0.4 to -0.55, y rises 0.05 * 0.15 = 0.0075 to
		// 2.5075, on the face with normal (1, 0).
		Assert.Equal((new Vector2(1f, 0f), 2.5075f, -0.55f), (normal, point.y, point.x), new Near());
		start = new Vector2(-2f, 5f);
		hit = Physics2D.Raycast(start, new Vector2(-1f, 0f), 15f);
		// A hit that is not in a crack returns 0, and normal holds (1, 0) afterwards.
		Assert.Equal(0, stage.checkHitCrack(hit, start, hit.point, ref point, ref normal));
		Assert.Equal(new Vector2(1f, 0f), normal);
	}

	/// <summary>
	/// Compares the Vector2 exactly and both floats within 0.001; GetHashCode returns 0, so Equals
	/// alone decides.
	/// </summary>
	class Near : IEqualityComparer<(Vector2, float, float)>
	{
		public bool Equals((Vector2, float, float) a, (Vector2, float, float) b)
		{
			return a.Item1 == b.Item1 && Mathf.Abs(a.Item2 - b.Item2) < 0.001f && Mathf.Abs(a.Item3 - b.Item3) < 0.001f;
		}

		public int GetHashCode((Vector2, float, float) value)
		{
			return 0;
		}
	}

	[Fact]
	public void TappingTheBottomCentreRecallsTheBallsAndEndsTheTurn()
	{
		ToGame(2);
		// 1.7 aims (1.7 / 1.8) * 90 = 85 degrees, a shallow shot that keeps the balls in play.
		Shoot(1.7f);
		Host.Run(1f);
		// Tapping the bottom centre recalls the balls: within 1.5 seconds none are left, BottomA
		// is back and the block at (4, 4) shows 4.
		Tap(0f, -7f);
		Host.Run(1.5f);
		Assert.Empty(Balls());
		Assert.NotNull(Find("BottomA"));
		Assert.Equal("4", Lives()[(4, 4)]);
	}

	[Fact]
	public void LongShotsSpeedUp()
	{
		ToGame(2);
		Shoot(1.7f);
		// At 9.5 seconds the balls run at 20, and a second later, still in play, at 20.5.
		Host.Run(9.5f);
		Assert.All(Balls(), b => Assert.Equal(20f, b.speed));
		Host.Run(1f);
		Assert.NotEmpty(Balls());
		Assert.All(Balls(), b => Assert.Equal(20.5f, b.speed));
	}

	[Fact]
	public void SpeedUpStopsAtEachLevelsCap()
	{
		ToGame(1);
		Shoot(0f);
		Host.Run(0.2f);
		BallShooter shooter = Find("Shooter").GetComponent<BallShooter>();
		// Traced: 29.8 + 0.5 = 30.3 at level 1; a second level 1 call stays at 30.3, and level 2
		// allows one more step to 30.8, which every ball then has.
		Balls().ForEach(b => b.speed = 29.8f);
		Assert.Equal(30.3f, shooter.SpeedUpBalls(1), 3);
		Assert.Equal(30.3f, shooter.SpeedUpBalls(1), 3);
		Assert.Equal(30.8f, shooter.SpeedUpBalls(2), 3);
		Assert.All(Balls(), b => Assert.Equal(30.8f, b.speed, 3));
	}

	[Fact]
	public void ClearingSavesScoreStarsAndLastAndShowsTheResult()
	{
		ToGame(1);
		Shoot(0f);
		Host.Run(3f);
		Shoot(0f);
		Host.Run(2.5f);
		Assert.Equal("STAGE - 1", Find("TextClear").GetComponent<Text>().text);
		Assert.Equal(3, ShownStars());
		// Two straight shots clear stage 1; the score file holds stage 1, score 330 and 3 stars,
		// and last holds 1.
		Assert.Equal("1 330 3", File.ReadAllText(Path.Combine(dataDir, "score")).Trim());
		Assert.Equal("1", File.ReadAllText(Path.Combine(dataDir, "last")));
		// Retry closes the result and lays stage 1 out again with its 3 blocks.
		Click("ClearRetry");
		Assert.Null(Find("ResultClear"));
		Assert.Equal(3, Lives().Count);
	}

	/// <summary>
	/// Two missed turns drop the result from 2 stars to 1, and the stars are also the last number
	/// written to the score file.
	/// </summary>
	[Theory]
	[InlineData(0, 2)]
	[InlineData(2, 1)]
	public void StarsFollowTheTurnsUsed(int missedTurns, int stars)
	{
		ToGame(1);
		Shoot(0f);
		Host.Run(3f);
		Shoot(0.3f);
		Host.Run(5f);
		float x = Find("Shooter").transform.position.x;
		for (int i = 0; i < missedTurns; i++)
		{
			// Each missed turn aims straight up from the shooter's x.
			AimAt(x, 0f);
			Host.Run(3f);
		}
		// The final aim point moves down by one for each missed turn.
		AimAt(0f, 3f - missedTurns);
		Host.Run(3f);
		Assert.Equal(stars, ShownStars());
		Assert.EndsWith(" " + stars, File.ReadAllText(Path.Combine(dataDir, "score")).Trim());
	}

	[Fact]
	public void ABlockReachingTheBottomFailsTheStage()
	{
		// Stage 4 survives its first turn; after the second a block reaches the bottom, the fail
		// result shows with the fail sound, and its menu button returns to the Lobby.
		ToGame(4);
		Shoot(0f);
		Host.Run(3f);
		Assert.Null(Find("ResultFail"));
		Shoot(0f);
		Host.Run(4f);
		Assert.Equal("STAGE - 4", Find("TextFail").GetComponent<Text>().text);
		Assert.Contains("fail", Host.Sounds);
		Click("FailMenu");
		Assert.Equal("Lobby", Host.SceneName);
	}

	[Fact]
	public void PauseHoldsTheBallsAndRestartAndQuitAskFirst()
	{
		ToGame(1);
		Shoot(0f);
		Host.Run(0.2f);
		// Tapping at (4, 6.5) opens the pause popup, and the first ball's position is unchanged
		// half a second later.
		Tap(4f, 6.5f);
		Vector3 held = Balls()[0].transform.position;
		Host.Run(0.5f);
		Assert.Equal(held, Balls()[0].transform.position);
		Click("Resume");
		Assert.Null(Find("PausePopup"));
		Host.Run(3f);
		Tap(4f, 6.5f);
		Tap(0f, 0f);
		Assert.NotNull(Find("BottomA"));
		Click("Restart");
		// Restart asks first: No closes only the question, and Yes closes the pause and lays stage
		// 1 out again.
		Assert.Equal("Do you want to forfeit and restart the game?", Find("TextYesNo").GetComponent<Text>().text);
		Click("No");
		Assert.Null(Find("YesNo"));
		Click("Restart");
		Click("Yes");
		Assert.Null(Find("PausePopup"));
		Assert.Equal(new Dictionary<(int, int), string> { { (0, 5), "2" }, { (0, 4), "1" }, { (0, -2), "3" } }, Lives());
		Tap(4f, 6.5f);
		Click("Quit");
		Click("Yes");
		Assert.Equal("Lobby", Host.SceneName);
		// By the time of the quit, two interstitials have been counted.
		Assert.Equal(2, TORREREN_AppHelper.Instance.interstitials);
	}

	[Fact]
	public void AnalyticsEventsAndAdsReachTheHelper()
	{
		// Without consent the bottom banner is off; ConfirmPolicy leads into stage 1, and quitting
		// from pause returns to the Lobby.
		ToLobby(agreed: false);
		TORREREN_AppHelper helper = TORREREN_AppHelper.Instance;
		Assert.False(helper.bannerBottom);
		Click("ConfirmPolicy");
		Host.Frame();
		Tap(4f, 6.5f);
		Click("Quit");
		Click("Yes");
		Host.Run(0.5f);
		// The helper's events must match this list in this exact order; after the quit one
		// interstitial has been counted and the bottom banner is on.
		Assert.Equal(new[] { "Click_AgreePolicy", "Lobby_in", "Click_AgreePolicy_click", "FirstStagePlay", "Lobby_Close",
			"Click_Stage_Options", "Stage_Options_Exit", "D0_Stage_Options_Exit Stage count=1", "EnterLobby homeCount=0" }, helper.events);
		Assert.Equal(1, helper.interstitials);
		Assert.True(helper.bannerBottom);
	}
}
