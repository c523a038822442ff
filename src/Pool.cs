/*
 * Reuses GameObjects of one prefab. Spawn pops an inactive instance or, when none remain,
 * instantiates a new one and records it in instances by instance ID, and returns it active.
 * Despawn deactivates an object and pushes it back onto the inactive stack.
 */
using System.Collections.Generic;

using UnityEngine;

public class Pool {
    private GameObject prefab;

    private int defaultSize;

    public int DefaultSize { get { return defaultSize; } }

    public Stack<GameObject> inactive;

    public Dictionary<int, GameObject> instances;

    public Pool(GameObject prefab, int size) {
        this.inactive = new Stack<GameObject>();
        this.instances = new Dictionary<int, GameObject>();

        this.prefab = prefab;
        this.defaultSize = size;
    }

    public GameObject Spawn(Vector3 position, Quaternion rotation) {
        GameObject instance;
        if (inactive.Count == 0) {
            instance = GameObject.Instantiate(prefab, position, rotation);
            instance.name = prefab.name;
            instances.Add(instance.GetInstanceID(), instance);
        } else {
            instance = inactive.Pop();
            // A destroyed object compares equal to null in Unity, so it is dropped and the next
            // one tried.
            if (instance == null) {
                return Spawn(position, rotation);
            }
        }

        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.SetActive(true);
        
        return instance;
    }

    public void Despawn(GameObject obj) {
        obj.SetActive(false);
        inactive.Push(obj);
    }
}
