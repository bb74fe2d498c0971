/*
 * Runs several IEnumerator steps one after another as a single Unity coroutine. The Do overloads
 * wrap a YieldInstruction or an Action as one such step.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Fentalia
{
	public static class CoroutineTools
	{
		public static Coroutine	StartChainedCoroutine(this MonoBehaviour monoBehaviour,
			params IEnumerator[] actions)
		{
			return monoBehaviour.StartCoroutine(MakeChainedCoroutine(actions));
		}


		public static IEnumerator MakeChainedCoroutine(params IEnumerator[] actions)
		{
			int count = actions.Length;
			for (int i = 0; i < count; i++)
			{
				// Yielding a nested IEnumerator makes Unity run it to completion before the loop
				// moves on to the next step.
				yield return actions[i];
			}
		}


		public static IEnumerator Do(YieldInstruction yieldInstruction)
		{
			yield return yieldInstruction;
		}


		/// <summary>
		/// The action runs as soon as this step begins, then the step waits one frame before the
		/// chain continues.
		/// </summary>
		public static IEnumerator Do(Action action)
		{
			action();

			yield return null;
		}
	}
}
