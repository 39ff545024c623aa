/*
 * Shared block behaviour. Awake caches the first child's TextMesh, the collider, the audio source
 * and the StageManager, then calls the subclass hook LoadMyOwnResources. Hits lower numLife and
 * either play a wave effect or destroy the block. Balls register themselves in BallsTargetingMe,
 * and when the block dies they are told to re-raycast.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockBase : MonoBehaviour {

	GameObject stageMgr;
	protected StageManager stageMgrScript;

	public GameObject explosion;
	public GameObject waving;
	protected GameObject wave_inst;

	protected AudioSource audioSrc;

	protected int numLife;
	protected int maxNumLife;

	GameObject objLifeNum;
	protected TextMesh lifeNumTextMesh;

	protected Collider2D myCollider;

	Vector3 startScale;

	void Awake() {
		LoadCommonResources();
		LoadMyOwnResources();
	}

	void LoadCommonResources() {

		objLifeNum = gameObject.transform.GetChild(0).gameObject;
		lifeNumTextMesh = objLifeNum.GetComponent<TextMesh>();
		myCollider = gameObject.GetComponent<Collider2D>();
		startScale = transform.localScale;
		audioSrc = gameObject.GetComponent<AudioSource>();

		stageMgr = GameObject.Find("StageManager");
		stageMgrScript = stageMgr.GetComponent<StageManager>();
	}

	public virtual void LoadMyOwnResources() {
	}

	public virtual void SetMyOwnColor() {
	}

	public int GetNumLife() {
		return numLife;
	}

	public void SetNumLife(int _numLife, int _maxNumLife = 0) {

		// A non-positive life leaves numLife unchanged, and a zero max keeps the earlier
		// maxNumLife. The colour is refreshed either way.
		if( _numLife > 0 ) {
			numLife = _numLife;

			if (lifeNumTextMesh)
				lifeNumTextMesh.text = "" + numLife;
		}
		if ( _maxNumLife != 0 ) {
			maxNumLife = _maxNumLife;
		}
		SetMyOwnColor();
	}

	public virtual void GotDamage(bool dieNow = false) {

		// The block dies when life reaches 0 or when dieNow forces it, whatever life remains.
		numLife--;

		// Check Dead
		if(numLife == 0 || dieNow) {
			// Destroy takes effect at the end of the frame, so the collider is turned off now to
			// stop further contacts.
			myCollider.enabled = false;

			if (wave_inst)
				Destroy(wave_inst);

			GameObject expl_inst = Instantiate(explosion, transform.position, transform.rotation);
			Destroy(expl_inst, 0.7f);
			stageMgrScript.BlockDie(transform.position);

			// Balls aimed at this block recompute their path because it is about to disappear.
			MakeBallsReraycast();

			Destroy(gameObject);
			return;
		}
		else {
			if (wave_inst == null) {
				Vector3 waveInstantPosition = new Vector3( transform.position.x, transform.position.y, -0.2f);
				wave_inst = Instantiate(waving, waveInstantPosition, transform.rotation);
			}
			// Every surviving hit resets the wave's destroy timer to 0.5 s.
			Destroy(wave_inst, 0.5f);
			if(AudioManager.Instance.GetSoundOption())
				stageMgrScript.PlayBlockTouchSound();
		}
		SetNumLife(numLife);
	}
	
	/// <summary>
	/// Filled by AddBall and emptied by RemoveBall. Entries whose balls have already been destroyed
	/// are skipped when iterating.
	/// </summary>
	List<GameObject> BallsTargetingMe = new List<GameObject>();

	public void AddBall(GameObject theBall) {
		BallsTargetingMe.Add(theBall);
	}

	public void RemoveBall(GameObject theBall) {
		BallsTargetingMe.Remove(theBall);
	}

	public void MakeBallsReraycast() {
		for(int i=0; i<BallsTargetingMe.Count; i++) {
			if(BallsTargetingMe[i]) {
				BallMover ballMover = BallsTargetingMe[i].GetComponent<BallMover>();
				ballMover.CheckRay(false);
			}
		}
	}
}
