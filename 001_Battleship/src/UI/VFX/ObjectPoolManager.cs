/*
 * Hands out pooled instances of prefabs keyed by string id and takes them back. ObjectPoolManager
 * maps each id to an ObjectPool and remembers which id every handed-out object came from, so
 * ReturnObjectToPool needs only the object. Each ObjectPool keeps returned objects in a first-in
 * first-out queue and instantiates a new copy when the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battleship.UI.VFX
{
    public class ObjectPoolManager : MonoBehaviour
    {
        [SerializeField] ObjectPoolPair[] m_Pairs;
        Dictionary<string, ObjectPool> m_Pools;
        Dictionary<GameObject, string> m_ObjectsInUse;
        static ObjectPoolManager m_Instance;

        void Start()
        {
            m_Pools = new Dictionary<string, ObjectPool>();
            m_ObjectsInUse = new Dictionary<GameObject, string>();

            for(int i = 0; i < m_Pairs.Length; i++)
            {
                // A duplicated id keeps the first prefab and logs an error.
                if(m_Pools.ContainsKey(m_Pairs[i].id))
                {
                    FENLEREN.Debugging.M.LogError("ObjectPoolManager", "duplicated id in m_Pairs!");
                    continue;
                }

                ObjectPool pool = new ObjectPool(m_Pairs[i].prefab);
                m_Pools.Add(m_Pairs[i].id, pool);
            }

            // The instance is set only after the pools exist; static calls before Start reach a
            // null instance.
            m_Instance = this;
        }

        /// <summary>
        /// Unknown ids return null without touching the in-use map.
        /// </summary>
        public static GameObject GetPoolObject(string id, Transform rt, bool forceNew = false)
        {
            if (m_Instance.m_Pools.ContainsKey(id))
            {
                GameObject obj = m_Instance.m_Pools[id].GetPoolObject(rt, forceNew);
                m_Instance.m_ObjectsInUse.Add(obj, id);
                return obj;
            }
            return null;
        }

        public static void ReturnObjectToPool(GameObject obj)
        {
            string id = m_Instance._GetUsedObjectId(obj);
            m_Instance.m_Pools[id].ReturnObjectToPool(obj);
        }

        /// <summary>
        /// Removes the record, so returning the same object twice, or one not obtained from
        /// GetPoolObject, throws KeyNotFoundException.
        /// </summary>
        string _GetUsedObjectId(GameObject obj)
        {
            string id = m_ObjectsInUse[obj];
            m_ObjectsInUse.Remove(obj);
            return id;
        }
    }

    public class ObjectPool
    {
        Queue<GameObject> m_Pool;
        GameObject m_Prefab;

        public ObjectPool(GameObject o)
        {
            m_Prefab = o;
            m_Pool = new Queue<GameObject>();
        }

        public GameObject GetPoolObject(Transform rt, bool forceNew)
        {
            // forceNew instantiates a fresh copy even when pooled objects are waiting.
            if(m_Pool.Count == 0 || forceNew)
            {
                return _CreateNewPoolObject(rt);
            }

            GameObject obj = m_Pool.Dequeue();
            obj.transform.SetParent(rt);
            return obj;
        }

        GameObject _CreateNewPoolObject(Transform rt)
        {
            GameObject obj = GameObject.Instantiate(m_Prefab, rt);
            return obj;
        }

        public void ReturnObjectToPool(GameObject obj)
        {
            // Enqueued as is; active state and parent stay unchanged until the object is dequeued
            // and reparented.
            m_Pool.Enqueue(obj);
        }


    }
}
