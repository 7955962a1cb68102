/*
 * Plays the rolling clip once, freezes the Animator, then after a random pause restarts the clip
 * from its first frame, repeating indefinitely. Update starts PauseAnimation whenever no cycle is
 * running, and the coroutine clears _coroutine at its end so the next frame begins another.
 * OnDisable stops it so re-enabling starts fresh.
 */
using System.Collections;
using Welvalin.Shared.Scripts;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RollingStoneAnimationController : MonoBehaviour
{
   private Animator _animator;
   private Coroutine _coroutine;

   private const string _clipName = "Rolling_way";

   [SerializeField] private int _timeToAppearMin = 3;
   [SerializeField] private int _timeToAppearMax = 5;

   /// <summary>
   /// Fetched lazily on first use; RequireComponent keeps an Animator on the object.
   /// </summary>
   private Animator Animator => _animator ??= GetComponent<Animator>();

   private void Update()
   {
      if (_coroutine == null)
      {
         _coroutine = StartCoroutine(PauseAnimation());
      }
   }

   private void OnDisable()
   {
      StopAllCoroutines();
      _coroutine = null;
   }

   private IEnumerator PauseAnimation()
   {
      yield return new WaitForSeconds(Animator.ClipLength(_clipName));
      // Disabling the Animator stops it advancing during the pause.
      Animator.enabled = false;

      // Integer Random.Range excludes its maximum, so the +1 makes the maximum reachable: with the
      // defaults the pause is 3, 4 or 5 seconds.
      yield return new WaitForSeconds(Random.Range(_timeToAppearMin, _timeToAppearMax + 1));
      Animator.enabled = true;
      Animator.Play(_clipName, -1, 0);

      _coroutine = null;
   }
}
