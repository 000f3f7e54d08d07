/*
 * A name and value row in a property list; its sort index orders it against the other rows.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.SuperUI;



/// <summary>
/// 数值对子
/// </summary>
public class PropertyPair : MonoBehaviour, ISupperLayoutComparer
{
    public Text p_name;
    public Text p_value;
    [HideInInspector]
    public int sortIndex;

    ///<summary>初始化属性对子</summary>
    public void Init(string p_name, string p_value, int sortIndex)
    {
        this.p_name.text = p_name;
        this.p_value.text = p_value;
        this.sortIndex = sortIndex;
    }

    /// <summary>
    /// Returns true against an object with no PropertyPair, and otherwise when this row's index is
    /// greater.
    /// </summary>
    public bool SortCompear(GameObject compearObj)
    {
        var pair = compearObj.GetComponent<PropertyPair>();
        if (pair == null)
        {
            return true;
        }
        return sortIndex > pair.sortIndex;
    }
}
