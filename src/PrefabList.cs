/*
 * Keeps a vertical column of clones of itemPrefab under the prefab's parent, stepping height units
 * downward from the prefab's local position. Add, Sort and Align tie each item's position to its
 * list index, and Clear destroys every clone.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabList<T>: MonoBehaviour where T: MonoBehaviour
{
    [Header("List")]
    public T itemPrefab;

    List<T> items = new List<T>();

    public float height = 0.733f;

    public int Count { get { return items.Count; } }

    public IEnumerable<T> All()
    {
        foreach(T item in items)
        {
            yield return item;
        }
    }

    public T Add()
    {
        // The new item goes in the next free slot: with Count 2 it sits 2 * 0.733 = 1.466 units
        // below the prefab.
        T item = Instantiate(itemPrefab, itemPrefab.transform.localPosition + new Vector3(0, items.Count * -height, 0), Quaternion.identity, itemPrefab.transform.parent);
        items.Add(item);

        item.gameObject.SetActive(true);
        Align();

        return item;
    }
    public void Sort(System.Comparison<T> sort)
    {
        items.Sort(sort);
        Align();
    }

    /// <summary>
    /// Recomputes every position from the list index, so the layout matches the list order after a
    /// Sort.
    /// </summary>
    void Align()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            items[i].transform.localPosition = itemPrefab.transform.localPosition + new Vector3(0, i * -height, 0);
        }
    }
    public void Clear()
    {
        foreach (T item in items)
        {
            Destroy(item.gameObject);
        }
        items.Clear();
    }
}
