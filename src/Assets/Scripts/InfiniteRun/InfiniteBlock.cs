/*
 * Block data the pools read to send each spawned copy back to its slot.
 */
using UnityEngine;

namespace Assets.Scripts.InfiniteRun
{
	public class InfiniteBlock : MonoBehaviour
	{
		public int Id;
		public int Episode;
		public int Length;
		public int Difficulty;
	}
}
