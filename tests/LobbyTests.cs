/*
 * Drives the intro and lobby scenes through Host and checks what the player sees and what is kept.
 * The score and last files decide which stage slots open and how many stars show. PlayerPrefs hold
 * the policy consent, the sound option and the rubies. Each test starts from GameTest's fresh data
 * folder, so files written with Save before ToLobby are the ones the intro reads.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
	static string TextOf(string name)
	{
		return Find(name).GetComponent<Text>().text;
	}

	static void Escape()
	{
		Host.Key(KeyCode.Escape);
		Host.Frame();
	}

	/// <summary>
	/// Reads only the first five slots; more exist (Slot10 is checked below), and a locked slot
	/// reads false.
	/// </summary>
	static bool[] OpenSlots()
	{
		return Enumerable.Range(1, 5).Select(i => Find("Slot" + i).GetComponent<Button>().interactable).ToArray();
	}

	[Fact]
	public void IntroFadesInReadsTheSavesAndOpensTheLobby()
	{
		// The third number on a line is that stage's stars, as the assertions show, so this file
		// gives a star count of 2.
		Save("score", "1 150 2\n");
		Save("last", "1");
		PlayerPrefs.SetInt("GOSPOLICY", 1);
		Host.LoadScene("Intro");
		// At 1.2 seconds the intro is still up with its logo fully opaque; by 3 seconds in all the
		// lobby has opened and the helper is initialized.
		Host.Run(1.2f);
		Assert.Equal("Intro", Host.SceneName);
		Assert.Equal(1f, Find("ImageCI").GetComponent<Image>().color.a);
		Host.Run(1.8f);
		Assert.Equal("Lobby", Host.SceneName);
		Assert.True(TORREREN_AppHelper.Instance.initialized);
		Assert.Equal("2", TextOf("StarCount"));
	}

	[Fact]
	public void ConsentOnFirstStartOpensTheLinksAndConfirmStartsStageOne()
	{
		// Without consent the policy popup is shown and only Slot1 is open, and a score file
		// exists although none was saved.
		ToLobby(agreed: false);
		Assert.True(File.Exists(Path.Combine(dataDir, "score")));
		Assert.Equal(new[] { true, false, false, false, false }, OpenSlots());
		Click("PrivacyPolicy");
		Click("EULA");
		Assert.Equal(2, Host.OpenedUrls.Distinct().Count());
		Click("ConfirmPolicy");
		// Confirming goes straight to stage 1; one more frame runs before the Game scene's
		// StageManager is read.
		Host.Frame();
		Assert.Equal(1, Find("StageManager").GetComponent<StageManager>().GetSelectedStage());
		Assert.Equal(1, PlayerPrefs.GetInt("GOSPOLICY"));
	}

	[Fact]
	public void StageListOpensUpToTheStageAfterTheLastClearedOne()
	{
		// Stars 3 + 1 give the count 4, and because the last stage, 2, has stars, slots 1 to 3
		// open.
		Save("score", "1 150 3\n2 120 1\n");
		Save("last", "2");
		ToLobby();
		Assert.Null(Find("Policy"));
		Assert.Equal("4", TextOf("StarCount"));
		Assert.Equal(new[] { true, true, true, false, false }, OpenSlots());
		Assert.Equal(3, Find("Slot1").GetComponent<StageSlot>().ImageStars.Count(s => s.activeSelf));
		Assert.Equal(1, Find("Slot2").GetComponent<StageSlot>().ImageStars.Count(s => s.activeSelf));
		Assert.Equal("10", Find("Slot10").GetComponent<StageSlot>().TextStage.text);
		Assert.Null(Find("Row2"));
		// A locked slot takes no click, so Host.Click is called directly and returns false.
		Assert.False(Host.Click("Slot4"));
		Click("Slot3");
		Host.Frame();
		Assert.Equal(3, Find("StageManager").GetComponent<StageManager>().GetSelectedStage());
	}

	[Fact]
	public void LastStageWithoutStarsKeepsTheNextOneLocked()
	{
		// Stage 2 is last but has 0 stars, so Slot3 stays locked.
		Save("score", "1 150 3\n2 120 0\n");
		Save("last", "2");
		ToLobby();
		Assert.Equal(new[] { true, true, false, false, false }, OpenSlots());
	}

	[Fact]
	public void ScoreFileCountsOneStarWithoutStarsStopsAtAShortLineAndKeepsTheHighestLast()
	{
		// Traced: "1 100" has no stars field and counts 1, "2 100 3" counts 3, and the empty line
		// ends the read before stage 3, so 1 + 3 = 4.
		Save("score", "1 100\n2 100 3\n\n3 100 3\n");
		Save("last", "3");
		ToLobby();
		Assert.Equal("4", TextOf("StarCount"));
		SharedData shared = Find("SharedData").GetComponent<SharedData>();
		// Saving a lower stage than the kept last leaves 3 both in memory and in the file.
		shared.SaveLast(2);
		Assert.Equal(3, shared.GetLast());
		Assert.Equal("3", File.ReadAllText(Path.Combine(dataDir, "last")));
	}

	[Fact]
	public void ScreenRateShiftsTheStageViewportAndShortScreensSquashTheShop()
	{
		// 768 by 1024 reduces to the rate 3:4, which moves and resizes the stage viewport and
		// squashes the shop to 0.7 in height.
		Screen.SetResolution(768, 1024, true);
		ToLobby();
		LobbyManager lobby = Find("LobbyManager").GetComponent<LobbyManager>();
		ScreenRate rate = lobby.CalcScreenRate();
		Assert.Equal((3, 4), (rate.widthRate, rate.heightRate));
		Assert.Equal(150f, lobby.RectViewport.localPosition.y);
		Assert.Equal(1100f, lobby.RectViewport.sizeDelta.y);
		Assert.Equal(0.7f, lobby.Shop.transform.localScale.y);
	}

	[Fact]
	public void SoundOptionIsToggledAndRemembered()
	{
		ToLobby();
		Click("ButtonSound");
		Assert.Equal(0, PlayerPrefs.GetInt("SoundOption"));
		// Resetting and registering the scenes again starts the game anew; the sprite then shows
		// the off state read back from PlayerPrefs.
		Host.Reset();
		Scenes.Register();
		ToLobby();
		Assert.Equal("sound_off", Find("ButtonSound").GetComponent<Image>().sprite.name);
		Click("ButtonClassic");
		Assert.Empty(Host.Sounds);
		ToGame(1);
		// This tap opens the pause popup, whose Sound button shares the same option; turning it on
		// plays the only sound recorded.
		Tap(4f, 6.5f);
		Assert.Equal("sound_off", Find("Sound").GetComponent<Image>().sprite.name);
		Click("Sound");
		Assert.Equal(1, PlayerPrefs.GetInt("SoundOption"));
		Assert.Equal("sound_on", Find("Sound").GetComponent<Image>().sprite.name);
		Assert.Equal(new[] { "button" }, Host.Sounds);
	}

	[Fact]
	public void ShopAddsRubiesAndSavesThem()
	{
		ToLobby();
		Click("ButtonShop");
		Click("ItemRuby2");
		Assert.Equal("550", TextOf("RubyCount"));
		Assert.Equal("550", TextOf("ShopRubyCount"));
		Assert.Equal(550, PlayerPrefs.GetInt("Ruby"));
		Click("ShopExit");
		Assert.Null(Find("Shop"));
		Click("ButtonPlusJewel");
		Assert.NotNull(Find("Shop"));
	}

	[Fact]
	public void AdsButtonShowsNoAdsAndSwapsTheBanners()
	{
		ToLobby();
		TORREREN_AppHelper ads = TORREREN_AppHelper.Instance;
		Assert.Equal((false, true), (ads.bannerTop, ads.bannerBottom));
		// While the popup is open the banner moves from the bottom to the top; closing it moves it
		// back.
		Click("ButtonAds");
		Assert.Equal("No Ads", TextOf("PopupMessage"));
		Assert.Equal((true, false), (ads.bannerTop, ads.bannerBottom));
		Click("PopupOK");
		Assert.Null(Find("Popup"));
		Assert.Equal((false, true), (ads.bannerTop, ads.bannerBottom));
	}

	[Fact]
	public void QuitPopupOpensFromTheButtonOrEscapeAndYesQuitsAfterASecond()
	{
		ToLobby();
		foreach (string button in new[] { "ButtonSelectBall", "ButtonClassic", "ButtonMulti", "Button100Ball" })
			Click(button);
		Assert.Equal(4, Host.Sounds.Count(s => s == "button"));
		Click("ButtonQuitGame");
		Assert.True(TORREREN_AppHelper.Instance.bannerTop);
		Click("QuitNo");
		Assert.Null(Find("QuitPopup"));
		Click("ButtonShop");
		// Escape first closes the open shop without opening the quit popup; later presses toggle
		// the quit popup.
		Escape();
		Assert.Null(Find("Shop"));
		Assert.Null(Find("QuitPopup"));
		Escape();
		Assert.NotNull(Find("QuitPopup"));
		Escape();
		Assert.Null(Find("QuitPopup"));
		Escape();
		Click("QuitYes");
		// Quitting waits about a second: not yet asked at 0.9 seconds, asked by 1.1.
		Host.Run(0.9f);
		Assert.False(Host.QuitAsked);
		Host.Run(0.2f);
		Assert.True(Host.QuitAsked);
	}
}
