using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stage button of a lobby row: its number, a lock while closed and up to three stars.
/// </summary>
public class StageSlot : MonoBehaviour {

	public Text TextStage;
	public GameObject ImageLock;
	public GameObject[] ImageStars;

	int stageNumber;

	public void SetStageInfo(int stage, bool open, int stars) {
		stageNumber = stage;
		GetComponent<Button>().interactable = open;
		ImageLock.SetActive(!open);
		for (int i = 0; i < ImageStars.Length; i++)
			ImageStars[i].SetActive(i < stars);
	}

	public int GetStageNumber() {
		return stageNumber;
	}
}
