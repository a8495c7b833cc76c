/*
 * Kills a DOTween tweener or sequence, completing it first if asked, then clears the caller's
 * reference; a null reference is skipped.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Networking;

namespace CannonRun
{
	public static class GameUtils
	{

		public static void KillTween(ref Tweener _tweener, bool _complete)
		{
			_tweener?.Kill(_complete);
			_tweener = null;
		}

		public static void KillSequence(ref Sequence _sequence, bool _complete)
		{
			_sequence?.Kill(_complete);
			_sequence = null;
		}
	}
}
