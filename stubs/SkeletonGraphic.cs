// Stand-in for Spine's SkeletonGraphic (the Spine runtime and renderer are not here): it keeps the
// animation that was set.
using UnityEngine;

namespace Spine
{
	public class AnimationState
	{
		public string animationName;

		public void SetAnimation(int trackIndex, string animationName, bool loop)
		{
			this.animationName = animationName;
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonGraphic : MonoBehaviour
	{
		public Spine.AnimationState AnimationState = new Spine.AnimationState();
	}
}
