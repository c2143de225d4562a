/*
 * Keeps a reusable pool of copies of one prefab: Start makes pooledAmount inactive copies, and
 * GetPooledObject hands out the first inactive one, growing the list only when canGrow is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour {

    public static PoolManager current;
    public GameObject pooledObject;
    public int pooledAmount = 20;
    public bool canGrow = false;

    private List<GameObject> pooledObjects;	

    void Awake()
    {
        // Set in Awake so other scripts can reach the pool from their own Start.
        current = this;
    }

    void Start()
    {
        pooledObjects = new List<GameObject>();
        for(int i = 0; i < pooledAmount; i++)
        {
            GameObject newObject = Instantiate(pooledObject);
            newObject.SetActive(false);
            pooledObjects.Add(newObject);
        }
    }

    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // A copy stays free until the caller activates it, so two calls without activation
            // return the same object.
            if(!pooledObjects[i].activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }

        if(canGrow)
        {
            GameObject newObject = Instantiate(pooledObject);
            pooledObjects.Add(newObject);
            return newObject;
        }

        // Every copy is active and growth is off, so the caller gets null.
        return null;
    }
}
