/*
 * Pools instances of one prefab. Instances are prebuilt inactive. GetNewObject reuses a free
 * instance, or instantiates one when none is free, and activates it. StoreObject and
 * StoreAllObjects deactivate instances and move them back to the free list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.InfiniteRun
{
	public class InfiniteMapObjectProvider
	{
		private readonly LinkedList<GameObject> availableObjects;
		private readonly LinkedList<GameObject> objectsInUse;
		private readonly GameObject gameObject;
		
		public InfiniteMapObjectProvider(GameObject obj, int initialCount = 1)
		{
			this.gameObject = obj;
			this.availableObjects = new LinkedList<GameObject>();
			this.objectsInUse = new LinkedList<GameObject>();
			
			for (var i = 0; i < initialCount; i++)
			{
				this.availableObjects.AddLast((GameObject)GameObject.Instantiate(this.gameObject));
				this.availableObjects.Last.Value.SetActive(false);
			}
		}
		
		public GameObject GetNewObject()
		{
			GameObject obj;
			
			if (this.availableObjects.Count > 0)
			{
				// Takes from the end, so the most recently stored instance is reused first.
				obj = this.availableObjects.Last.Value;
				this.availableObjects.RemoveLast();
			}
			else
			{
				obj = (GameObject)GameObject.Instantiate(this.gameObject);
			}
			
			this.objectsInUse.AddLast(obj);
			obj.SetActive(true);
			
			return obj;
		}
		
		public void StoreObject(GameObject obj)
		{
			obj.SetActive(false);
			this.objectsInUse.Remove(obj);
			this.availableObjects.AddLast(obj);
		}
		
		/// <summary>
		/// Returns every instance handed out, without the caller having to list them.
		/// </summary>
		public void StoreAllObjects()
		{
			while (this.objectsInUse.Count > 0)
			{
				var obj = this.objectsInUse.Last.Value;
				obj.SetActive(false);
				this.objectsInUse.RemoveLast();
				this.availableObjects.AddLast(obj);
			}
		}
	}
}
