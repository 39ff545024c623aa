// The scenes Unity would load from files that are not here, built in code: only the objects, names,
// fields and hierarchy that the scripts look up or bind, in an order in which each Start finds what
// it needs. Register hands the three builders to Host.
using System;
using Mosframe;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Each name is the key that Host.LoadScene takes, so these strings must match the names passed
	/// to it: Program asks for "Intro" first.
	/// </summary>
	public static void Register()
	{
		Host.Register("Intro", BuildIntro);
		Host.Register("Lobby", BuildLobby);
		Host.Register("Game", BuildGame);
	}

	/// <summary>
	/// The RectTransform type goes to the GameObject constructor, and every other type is added
	/// afterwards in the order passed. SetParent with false keeps the local values, so x, y and z
	/// are relative to the parent, or world coordinates when parent is null.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, float z, params Type[] components)
	{
		GameObject go = new GameObject(name, Array.FindAll(components, t => t == typeof(RectTransform)));
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		foreach (Type type in components)
		{
			if (type != typeof(RectTransform))
				go.AddComponent(type);
		}
		return go;
	}

	/// <summary>
	/// Prepends RectTransform and places the object at its parent's local origin. For example,
	/// Ui("X", p, typeof(Text)) calls Make with [RectTransform, Text].
	/// </summary>
	static GameObject Ui(string name, Transform parent, params Type[] components)
	{
		Type[] all = new Type[components.Length + 1];
		all[0] = typeof(RectTransform);
		components.CopyTo(all, 1);
		return Make(name, parent, 0f, 0f, 0f, all);
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>A button labelled with its name, as the start's `click NAME` takes it.</summary>
	static GameObject Button(string name, Transform parent, UnityAction onClick)
	{
		GameObject go = Ui(name, parent, typeof(Image), typeof(Button), typeof(Text));
		go.GetComponent<Text>().text = name;
		go.GetComponent<Button>().onClick.AddListener(onClick);
		return go;
	}

	/// <summary>
	/// StageManager clones the object Host.Prefab returns with Instantiate, so each component added
	/// here is carried by every copy.
	/// </summary>
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = Host.Prefab(name);
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	static void Camera()
	{
		// z -10 puts the camera in front of the z 0 plane, where the walls and the instantiated
		// blocks lie.
		Make("Main Camera", null, 0f, 0f, -10f, typeof(Camera));
	}

	static void BuildIntro()
	{
		Camera();
		// The Game scene's StageManager reaches SharedData through FindObjectOfType, and this is
		// the only builder that creates one.
		Make("SharedData", null, 0f, 0f, 0f, typeof(SharedData));
		IntroUIManager intro = Make("IntroUIManager", null, 0f, 0f, 0f, typeof(IntroUIManager)).GetComponent<IntroUIManager>();
		intro.ImageCI = Ui("ImageCI", intro.transform, typeof(Image)).GetComponent<Image>();
	}

	static void BuildLobby()
	{
		Camera();
		LobbyManager lobby = Make("LobbyManager", null, 0f, 0f, 0f, typeof(LobbyManager)).GetComponent<LobbyManager>();
		Transform canvas = Ui("Canvas", null).transform;
		// The lobby receives its EventSystem as a field rather than finding it.
		lobby.EventSystem = Make("EventSystem", null, 0f, 0f, 0f, typeof(EventSystem)).GetComponent<EventSystem>();
		lobby.TextRubyCount = Label("RubyCount", canvas);
		lobby.TextStarCount = Label("StarCount", canvas);
		lobby.ImageSound = Button("ButtonSound", canvas, lobby.OnClickSound).GetComponent<Image>();
		// The sound button's Image shows one of these two sprites; the lobby holds both so it can
		// swap them.
		lobby.SpriteSoundOn = Resources.Load<Sprite>("sprite/sound_on");
		lobby.SpriteSoundOff = Resources.Load<Sprite>("sprite/sound_off");
		Button("ButtonPlusJewel", canvas, lobby.OnClickPlusJewel);
		Button("ButtonShop", canvas, lobby.OnClickShop);
		Button("ButtonAds", canvas, lobby.OnClickAds);
		Button("ButtonSelectBall", canvas, lobby.OnClickSelectBall);
		Button("ButtonClassic", canvas, lobby.OnClickClassic);
		Button("ButtonMulti", canvas, lobby.OnClickMulti);
		Button("Button100Ball", canvas, lobby.OnClick100Ball);
		lobby.ButtonQuitGame = Button("ButtonQuitGame", canvas, lobby.OnClickQuitButton).GetComponent<Button>();

		// The stage list: rows of five StageSlots under the scroll view's content.
		GameObject viewport = Ui("ScrollView", canvas, typeof(DynamicVScrollView));
		// The viewport is 1000 wide by 1400 high, and each row below is 1000 by 200.
		lobby.RectViewport = (RectTransform)viewport.transform;
		lobby.RectViewport.sizeDelta = new Vector2(1000f, 1400f);
		lobby.RectContent = (RectTransform)Ui("Content", viewport.transform).transform;
		// Both lobby fields point at the same view. Its content must be set before the view's
		// Start runs Refresh, which walks content's children.
		lobby.ScrollView = lobby._levelScrollView = viewport.GetComponent<DynamicVScrollView>();
		lobby.ScrollView.content = lobby.RectContent;
		// There are three rows of five, so 15 slots numbered row * 5 + i + 1; row 1, index 2
		// becomes "Slot8". Refresh pages these rows through totalItemCount and skips any child
		// without an IDynamicScrollViewItem.
		for (int r = 0; r < 3; r++)
		{
			GameObject row = Ui("Row" + r, lobby.RectContent, typeof(StagePlayGroup));
			((RectTransform)row.transform).sizeDelta = new Vector2(1000f, 200f);
			StagePlayGroup group = row.GetComponent<StagePlayGroup>();
			group._obj = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				GameObject slotObj = Ui("Slot" + (r * 5 + i + 1), row.transform, typeof(Image), typeof(Button), typeof(StageSlot));
				((RectTransform)slotObj.transform).sizeDelta = new Vector2(180f, 180f);
				// slotObj is declared inside the loop, so each listener captures its own slot and
				// passes it to ClickStage.
				slotObj.GetComponent<Button>().onClick.AddListener(() => lobby.ClickStage(slotObj));
				StageSlot slot = slotObj.GetComponent<StageSlot>();
				slot.TextStage = Label("text", slotObj.transform);
				// The lock and stars are labels, so Show prints "locked" and "star" only while
				// they are active. SetStageInfo with 2 stars activates Star1 and Star2 and hides
				// Star3.
				slot.ImageLock = Label("Lock", slotObj.transform, "locked").gameObject;
				slot.ImageStars = new GameObject[3];
				for (int s = 0; s < 3; s++)
					slot.ImageStars[s] = Label("Star" + (s + 1), slotObj.transform, "star").gameObject;
				group._obj[i] = slotObj;
			}
		}

		lobby.Shop = Ui("Shop", canvas, typeof(UIShop)).GetComponent<UIShop>();
		lobby.Shop.TextRubyCount = Label("ShopRubyCount", lobby.Shop.transform);
		int[] rubies = { 100, 550, 1200 };
		for (int i = 0; i < rubies.Length; i++)
		{
			GameObject item = null;
			// item is declared before the call so the lambda can capture it. It is assigned before
			// any click can run the listener, which then passes the item's own object.
			item = Button("ItemRuby" + (i + 1), lobby.Shop.transform, () => lobby.Shop.OnClickItemRuby(item));
			// RubyCount comes from the array by index; for example ItemRuby2 holds 550.
			item.AddComponent<UIShopItemRuby>().RubyCount = rubies[i];
		}
		Button("ShopExit", lobby.Shop.transform, lobby.Shop.OnClickExit);

		// QuitPopup and Policy are plain containers with no script; the lobby toggles them through
		// its fields.
		lobby.QuitPopup = Ui("QuitPopup", canvas);
		Label("QuitMessage", lobby.QuitPopup.transform, "Do you want to quit?");
		Button("QuitYes", lobby.QuitPopup.transform, lobby.OnClickQuitPopupYes);
		Button("QuitNo", lobby.QuitPopup.transform, lobby.OnClickQuitPopupNo);

		lobby.Popup = Ui("Popup", canvas, typeof(Popup)).GetComponent<Popup>();
		lobby.Popup.TextMessage = Label("PopupMessage", lobby.Popup.transform);
		Button("PopupOK", lobby.Popup.transform, lobby.OnClickPopupOK);

		lobby.Policy = Ui("Policy", canvas);
		Label("PolicyMessage", lobby.Policy.transform, "Please agree to the privacy policy and the terms of use.");
		Button("PrivacyPolicy", lobby.Policy.transform, lobby.OnClickPrivacyPolicy);
		Button("EULA", lobby.Policy.transform, lobby.OnClickEULA);
		Button("ConfirmPolicy", lobby.Policy.transform, lobby.OnClickConfirmPolicy);
	}

	/// <summary>A block template: a 0.9 square, or the triangle given, with its life TextMesh as the
	/// first child.</summary>
	static GameObject BlockPrefab(string name, Type script, GameObject explosion, GameObject waving, params Vector2[] triangle)
	{
		// A non-empty triangle selects a PolygonCollider2D with those points; otherwise a
		// BoxCollider2D is sized to 0.9. The script type must derive from BlockBase, or the
		// lookups below find nothing.
		GameObject go = Prefab(name, typeof(SpriteRenderer), triangle.Length > 0 ? typeof(PolygonCollider2D) : typeof(BoxCollider2D), script);
		if (triangle.Length > 0)
			go.GetComponent<PolygonCollider2D>().points = triangle;
		else
			go.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
		// z -0.1 draws the life text just in front of its block.
		Make("Life", go.transform, 0f, 0f, -0.1f, typeof(TextMesh));
		go.GetComponent<BlockBase>().explosion = explosion;
		go.GetComponent<BlockBase>().waving = waving;
		return go;
	}

	static void Wall(string name, float x, float y, float width, float height, Type script)
	{
		GameObject go = Make(name, null, x, y, 0f, typeof(BoxCollider2D));
		go.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
		Make("Wave", go.transform, 0f, 0f, 0f, typeof(Animation));
		// WallBottom passes null and gets no script.
		if (script != null)
			go.AddComponent(script);
	}

	/// <summary>An input panel: a trigger in front of the blocks.</summary>
	static GameObject Panel(string name, float y, float height, Type script)
	{
		// z -1 places the panel in front of the blocks. Width 9 covers x -4.5..4.5, the span
		// between the side walls' inner faces.
		GameObject go = Make(name, null, 0f, y, -1f, typeof(BoxCollider2D), script);
		go.GetComponent<BoxCollider2D>().size = new Vector2(9f, height);
		// As a trigger, the panel reports overlaps without stopping anything.
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		return go;
	}

	static void BuildGame()
	{
		// h is half of 0.9, the same 0.45 that StageManager uses for its cell areas.
		const float h = 0.45f;
		Vector2 topLeft = new Vector2(-h, h), topRight = new Vector2(h, h), bottomRight = new Vector2(h, -h), bottomLeft = new Vector2(-h, -h);
		GameObject explosion = Prefab("Explosion", typeof(SpriteRenderer));
		GameObject waving = Prefab("Waving", typeof(SpriteRenderer));
		GameObject gemBall = Prefab("Gem_Ball", typeof(SpriteRenderer), typeof(GemBase));
		GameObject mineBlast = Prefab("Mine_Blast", typeof(SpriteRenderer), typeof(GemBase));
		// Both gem templates share one explosion template.
		gemBall.GetComponent<GemBase>().explosion = mineBlast.GetComponent<GemBase>().explosion = explosion;

		Camera();
		// The inner faces sit at y ±5.6 and x ±4.5, enclosing the cells x -4..4 and y -5..5, which
		// span ±4.45 by ±5.45. The side walls are 13.2 high, reaching y ±6.6 and overlapping the
		// top and bottom walls.
		Wall("WallBottom", 0f, -6.1f, 10f, 1f, null);
		Wall("WallUp", 0f, 6.1f, 10f, 1f, typeof(WallUp));
		Wall("WallLeft", -5f, 0f, 1f, 13.2f, typeof(WallLeft));
		Wall("WallRight", 5f, 0f, 1f, 13.2f, typeof(WallRight));
		Make("NumBalls", null, 0.2f, -5.3f, -0.2f, typeof(TextMesh));
		BallShooter shooter = Make("Shooter", null, 0f, -5.4f, -0.2f, typeof(SpriteRenderer), typeof(BallShooter)).GetComponent<BallShooter>();
		shooter.ball = Prefab("Ball", typeof(SpriteRenderer), typeof(BallMover));
		shooter.ballTrack = Prefab("BallTrack", typeof(SpriteRenderer), typeof(BallTrack));
		// Board spans y -5.6..5.6, between the walls' inner faces. Top spans 5.6..8, and both
		// bottom panels span -8..-5.6.
		Panel("Board", 0f, 11.2f, typeof(Board));
		Panel("Top", 6.8f, 2.4f, typeof(TopHandler));
		GameObject bottomA = Panel("BottomA", -6.8f, 2.4f, typeof(BottomAHandler));
		// BottomA and BottomB cover the same area; StageManager keeps BottomA active while Ready
		// and BottomB during a shot. StageManager holds both through fields, because a Find call
		// would miss the inactive one.
		GameObject bottomB = Panel("BottomB", -6.8f, 2.4f, typeof(BottomBHandler));
		bottomB.SetActive(false);
		Make("DragBall", null, 0f, -6.5f, -0.2f, typeof(SpriteRenderer));

		// z -2 puts the menu in front of the input panels.
		PopupMenu menu = Make("MenuManager", null, 0f, 0f, -2f, typeof(PopupMenu)).GetComponent<PopupMenu>();
		menu.popUpPaused = Ui("PausePopup", menu.transform);
		Label("PauseTitle", menu.popUpPaused.transform, "Paused");
		Button("Resume", menu.popUpPaused.transform, menu.TogglePopupPaused);
		Button("Restart", menu.popUpPaused.transform, menu.AskRestartGame);
		Button("Quit", menu.popUpPaused.transform, menu.AskQuitGame);
		menu.ImageSound = Button("Sound", menu.popUpPaused.transform, menu.ChangeSoundState).GetComponent<Image>();
		menu.SpriteSoundOn = Resources.Load<Sprite>("sprite/sound_on");
		menu.SpriteSoundOff = Resources.Load<Sprite>("sprite/sound_off");

		menu.resultClear = Ui("ResultClear", menu.transform);
		menu.textStageClear = Label("TextClear", menu.resultClear.transform);
		Button("ClearRetry", menu.resultClear.transform, menu.DoRestartGame);
		Button("ClearMenu", menu.resultClear.transform, menu.DoQuitGame);
		Ui("Background", menu.resultClear.transform, typeof(Image));
		Ui("Ribbon", menu.resultClear.transform, typeof(Image));
		Transform stars = Ui("Stars", menu.resultClear.transform).transform;
		// There are six frames and three inactive stars. Show lists only active objects, printing
		// a star's animation name once it is shown.
		for (int i = 0; i < 6; i++)
			Ui("StarFrame" + i, stars, typeof(Image));
		for (int i = 1; i <= 3; i++)
			Ui("Star" + i, stars, typeof(SkeletonGraphic)).SetActive(false);

		menu.resultFail = Ui("ResultFail", menu.transform);
		menu.textStageFail = Label("TextFail", menu.resultFail.transform);
		Button("FailRetry", menu.resultFail.transform, menu.DoRestartGame);
		Button("FailMenu", menu.resultFail.transform, menu.DoQuitGame);

		menu.popUpYesNo = Ui("YesNo", menu.transform);
		menu.textYesNo = Label("TextYesNo", menu.popUpYesNo.transform);
		Button("Yes", menu.popUpYesNo.transform, menu.YesClicked);
		Button("No", menu.popUpYesNo.transform, menu.NoClicked);

		// StageManager is built last. Its Start finds "Shooter" and "MenuManager" by name, and
		// reads the templates and bottom panels assigned below.
		StageManager stage = Make("StageManager", null, 0f, 0f, 0f, typeof(StageManager)).GetComponent<StageManager>();
		stage.block = BlockPrefab("Block", typeof(Block), explosion, waving);
		// The corner sets match checkPosInBlockTriArea: Tri1 fills the upper-left half, Tri2 the
		// upper-right, Tri3 the lower-right and Tri4 the lower-left.
		stage.tri1 = BlockPrefab("Tri1", typeof(Tri1), explosion, waving, topLeft, topRight, bottomLeft);
		stage.tri2 = BlockPrefab("Tri2", typeof(Tri2), explosion, waving, topLeft, topRight, bottomRight);
		stage.tri3 = BlockPrefab("Tri3", typeof(Tri3), explosion, waving, topRight, bottomRight, bottomLeft);
		stage.tri4 = BlockPrefab("Tri4", typeof(Tri4), explosion, waving, topLeft, bottomRight, bottomLeft);
		stage.bombBlock = BlockPrefab("BombBlock", typeof(BombBlock), explosion, waving);
		stage.gemBall = gemBall;
		stage.mineBlast = mineBlast;
		stage.floatingScore = Prefab("FloatingScore", typeof(SpriteRenderer), typeof(FloatingScore));
		stage.bottomA = bottomA;
		stage.bottomB = bottomB;
	}
}
