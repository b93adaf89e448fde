/*
 * Reuses instances of one prefab. A queue holds the inactive instances under the container.
 * Request takes one out, instantiating a new one when the queue is empty, and activates it. Return
 * deactivates an instance and queues it again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	public class ObjectPool
	{
		GameObject prefab;
		Queue<GameObject> objectsFree;
		public readonly Transform container;

		public ObjectPool(Transform container, GameObject prefab, int countInit)
		{
			this.prefab = prefab;
			this.container = container;

			objectsFree = new Queue<GameObject>(countInit * 2);

			for(int i = 0; i < countInit; i++)
			{
				Return(GameObject.Instantiate(prefab));
			}
		}

		public GameObject Request()
		{
			if(objectsFree.Count == 0)
			{
				// A new instance goes through Return first, so it is parented and queued like the
				// others before it is handed out.
				Return(GameObject.Instantiate(prefab));
			}

			GameObject go = objectsFree.Dequeue();
			go.SetActive(true);
			return go;
		}

		public T Request<T>() where T : MonoBehaviour
		{
			return Request().GetComponent<T>();
		}

		public void Return(GameObject go)
		{
			objectsFree.Enqueue(go);
			go.transform.SetParent(container);
			go.SetActive(false);
		}
	}
}
