/*
 * Pools copies of level-block prefabs, grouped by difficulty 0 to 10. Awake collects the eleven
 * inspector lists and gives each prefab its own list of idle copies. GetRandomBlockByDifficulty
 * picks a prefab at random, reusing an idle copy or instantiating one. StoreBlock deactivates a
 * copy and parks it again. Awake must run before either call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.InfiniteRun
{
	public class InfiniteBlockContainer : MonoBehaviour
	{
		/// <summary>
		/// Size of both the prefab and pool arrays, so difficulty arguments must be 0 to 10.
		/// </summary>
		private const int DifficultyCount = 11;

		private List<InfiniteBlock>[] blocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyZeroBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyOneBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyTwoBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyThreeBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyFourBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyFiveBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultySixBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultySevenBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyEightBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyNineBlocks;

		[SerializeField]
		private List<InfiniteBlock> DifficultyTenBlocks;

		/// <summary>
		/// Indexed as pool[difficulty][prefab index]; each list holds idle copies of that one
		/// prefab.
		/// </summary>
		private LinkedList<InfiniteBlock>[][] pool;

		private void Awake()
		{
			blocks = new List<InfiniteBlock>[DifficultyCount];

			blocks [0] = DifficultyZeroBlocks;
			blocks [1] = DifficultyOneBlocks;
			blocks [2] = DifficultyTwoBlocks;
			blocks [3] = DifficultyThreeBlocks;
			blocks [4] = DifficultyFourBlocks;
			blocks [5] = DifficultyFiveBlocks;
			blocks [6] = DifficultySixBlocks;
			blocks [7] = DifficultySevenBlocks;
			blocks [8] = DifficultyEightBlocks;
			blocks [9] = DifficultyNineBlocks;
			blocks [10] = DifficultyTenBlocks;

			pool = new LinkedList<InfiniteBlock>[DifficultyCount][];

			for (var i = 0; i < DifficultyCount; i++) {
			
				var blockCount = blocks [i].Count;
				pool [i] = new LinkedList<InfiniteBlock>[blockCount];

				for (var j = 0; j < blockCount; j++)
					pool [i] [j] = new LinkedList<InfiniteBlock> ();
			}
		}

		public InfiniteBlock GetRandomBlockByDifficulty(int difficulty)
		{
			if (blocks[difficulty] == null || blocks[difficulty].Count == 0) {
				Debug.LogError(new System.Text.StringBuilder("Block cannot be found for given difficulty ").Append(difficulty));
				return null;
			}

			// Random.Range with ints excludes the upper bound, so three prefabs give index 0, 1 or
			// 2.
			var randomIndex = Random.Range (0, blocks [difficulty].Count);

			// Last in, first out: the copy stored most recently is reused first.
			if (pool [difficulty] [randomIndex].Count > 0) {
				var block = pool [difficulty] [randomIndex].Last.Value;
				pool [difficulty] [randomIndex].RemoveLast ();
				return block;
			}

			var newBlock = Instantiate (blocks [difficulty] [randomIndex]);
			// Id records the prefab index so StoreBlock can find this copy's pool slot.
			newBlock.Id = randomIndex;
			newBlock.gameObject.SetActive (true);
			return newBlock;
		}

		public void StoreBlock(InfiniteBlock block)
		{
			block.gameObject.SetActive (false);
			// Uses the block's own Difficulty field, so a prefab must carry the same value as the
			// list it sits in.
			pool [block.Difficulty] [block.Id].AddLast (block);
		}
	}
}
