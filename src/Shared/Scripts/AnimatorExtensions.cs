using System.Linq;
using UnityEngine;

namespace Welvalin.Shared.Scripts
{
    public static class AnimatorExtensions
    {
        public static float ClipLength(this Animator animator, string clipName)
        {
            var clip = animator.runtimeAnimatorController.animationClips.FirstOrDefault(x => x.name == clipName);
            return clip == null ? 0f : clip.length;
        }
    }
}
