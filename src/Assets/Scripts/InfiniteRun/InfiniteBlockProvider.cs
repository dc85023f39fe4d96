/*
 * Routes block requests and returns to per-episode containers. Awake finds them among this
 * object's children and keys each by the child's name read as an integer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.InfiniteRun
{
	public class InfiniteBlockProvider : MonoBehaviour
	{
		private Dictionary<int, InfiniteBlockContainer> containers;

		private void Awake()
		{
			containers = new Dictionary<int, InfiniteBlockContainer>(transform.childCount);

			// A name that is not an integer, or a repeated one, throws here.
			foreach (Transform child in transform)
				containers.Add(int.Parse(child.name), child.GetComponent<InfiniteBlockContainer>());
		}

		public InfiniteBlock GetRandomBlock(int episode, int difficulty)
		{
			return containers[episode].GetRandomBlockByDifficulty(difficulty);
		}

		public void StoreBlock(InfiniteBlock block)
		{
			containers[block.Episode].StoreBlock(block);
		}
	}
}
