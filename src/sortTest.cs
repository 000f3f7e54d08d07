/*
 * Test comparer that returns true when this index is smaller than the other's.
 */
using UnityEngine;
using Assets.Scripts.SuperUI;

public class sortTest : MonoBehaviour,ISupperLayoutComparer
{
    public int sortIndex;
    public bool SortCompear(GameObject compearObj)
    {
        var d = compearObj.GetComponent<sortTest>();
        return sortIndex < d.sortIndex;
    }
}
