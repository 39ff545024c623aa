using UnityEngine;

/// <summary>
/// Game-wide data and the ads, which go through the app helper.
/// </summary>
public class DataManager : Singleton<DataManager> {

	bool enterLobbyFirst = true;

	/// <summary>
	/// One stage file a stage under Resources/stage.
	/// </summary>
	public int StageCount {
		get { return Resources.LoadAll<TextAsset>("stage").Length; }
	}

	public void InitHelper() {
		TORREREN_AppHelper.Instance.Init();
	}

	public bool IsEnterLobbyFirst() {
		return enterLobbyFirst;
	}

	public void SetEnterLobbyFirst(bool _value) {
		enterLobbyFirst = _value;
	}

	public void ShowInterstitialAds() {
		TORREREN_AppHelper.Instance.interstitials++;
	}

	public void ShowBannerAdsTop() {
		TORREREN_AppHelper.Instance.bannerTop = true;
	}

	public void HideBannerAdsTop() {
		TORREREN_AppHelper.Instance.bannerTop = false;
	}

	public void ShowBannerAdsBottom() {
		TORREREN_AppHelper.Instance.bannerBottom = true;
	}

	public void HideBannerAdsBottom() {
		TORREREN_AppHelper.Instance.bannerBottom = false;
	}
}
