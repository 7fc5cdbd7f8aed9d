using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dordevel
{
	public class UnityMainThreadDispatcher : MonoBehaviour
	{
		private static readonly Queue<Action> executionQueue = new Queue<Action>();

		public void Update()
		{
			lock (executionQueue)
			{
				while (executionQueue.Count > 0)
				{
					executionQueue.Dequeue().Invoke();
				}
			}
		}

		/// <summary>
		/// Locks the queue and adds the IEnumerator to the queue
		/// </summary>
		/// <param name="action">IEnumerator function that will be executed from the main thread.</param>
		public void Enqueue(System.Collections.IEnumerator action)
		{
			lock (executionQueue)
			{
				executionQueue.Enqueue (() => {
					StartCoroutine (action);
				});
			}
		}

		/// <summary>
		/// Locks the queue and adds the Action to the queue
		/// </summary>
		/// <param name="action">function that will be executed from the main thread.</param>
		public void Enqueue(Action action)
		{
			Enqueue(ActionWrapper(action));
		}

		System.Collections.IEnumerator ActionWrapper(Action action)
		{
			action();
			yield return null;
		}

		static UnityMainThreadDispatcher instance = null;

		public static UnityMainThreadDispatcher Instance()
		{
			if (instance == null)
			{
				instance = FindObjectOfType<UnityMainThreadDispatcher>();
			}
			
			if (instance == null)
			{
				instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
			}

			return instance;
		}
		
		void Awake()
		{
			if (instance == null)
			{
				instance = this;
				DontDestroyOnLoad(gameObject);
			}
		}
		
		void OnDestroy()
		{
			instance = null;
		}
	}
}
