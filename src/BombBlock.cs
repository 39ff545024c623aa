/*
 * A block with no sprite changes. It ignores dieNow and reports its explosion to the manager
 * before the normal death notice.
 */
using UnityEngine;

public class BombBlock : BlockBase {

	public override void LoadMyOwnResources() {}
	
	public override void SetMyOwnColor() {}

	public override void GotDamage(bool dieNow = false) {

		numLife--;

		// Check Dead
		if(numLife == 0) {
			myCollider.enabled = false;

			if (wave_inst)
				Destroy(wave_inst);

			GameObject expl_inst = Instantiate(explosion, transform.position, transform.rotation);
			Destroy(expl_inst, 0.7f);
			// BlockBombed receives the block object before BlockDie, and before Destroy runs.
			stageMgrScript.BlockBombed(gameObject);
			stageMgrScript.BlockDie(transform.position);

			MakeBallsReraycast();
			Destroy(gameObject);
			return;
		}
		else {
			if (wave_inst == null) {
				Vector3 waveInstantPosition = new Vector3( transform.position.x, transform.position.y, -0.2f);
				wave_inst = Instantiate(waving, waveInstantPosition, transform.rotation);
			}
			Destroy(wave_inst, 0.5f);
			if(AudioManager.Instance.GetSoundOption())
				stageMgrScript.PlayBlockTouchSound();
		}
		// The label is set directly here instead of through SetNumLife, so no colour refresh
		// happens.
		lifeNumTextMesh.text = "" + numLife;
	}
}
