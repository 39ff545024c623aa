/*
 * A score sprite shown at 1.5× scale that rises and disappears after one second.
 */
using UnityEngine;

public class FloatingScore : MonoBehaviour {

	SpriteRenderer mySpriteRenderer;

	void Awake() {
		mySpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		transform.localScale = new Vector3(1.5f, 1.5f, 1);
		Destroy(gameObject, 1);
		}

	public void SetSprite(Sprite _sprite) {
		if (mySpriteRenderer)
			mySpriteRenderer.sprite = _sprite;
	}

	// Update is called once per frame
	void Update () {
		Vector3 pos = transform.position;
		// It rises 0.02 units per frame, so its speed follows the frame rate.
		transform.position = new Vector3( pos.x, pos.y+0.02f, pos.z);
	}
}
