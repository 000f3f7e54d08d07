/*
 * Test panel, shown only when test control is on, that creates items from a comma-separated list
 * of ids. Each id is looked up as written and then with a fixed prefix, the typed count of copies
 * is created, and OnAdd then calls Warehouse Switch(0).
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 测试用的添加道具按钮
/// </summary>
public class TestAddButton : MonoBehaviour
{
    public InputField configText;

    public InputField count;

    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(SingleGameObject<GameManager>.Instance.testControl);
    }

    /// <summary>
    /// 一键按钮的逻辑
    /// </summary>
    public void AddItem()
    {
        string[] strs = configText.text.Trim().Split(',');
        foreach (string str in strs)
        {
            ItemConfig config = null;
            string id = str.Trim();
            if (ConfigDataBase.Exists<ItemConfig>(id))
            {
                config = ConfigDataBase.GetData<ItemConfig>(id);
            }
            else if (ConfigDataBase.Exists<ItemConfig>("维生素" + id))
            {
                config = ConfigDataBase.GetData<ItemConfig>("维生素" + id);
            }
            else
            {
                // The first unknown id shows a tip and stops the loop; items already created for
                // earlier ids stay.
                SingleGameObject<Tip>.Instance.Tips(string.Format("没有<{0}>的物品", "维生素" + str.Trim()));
                return;
            }
            // int.Parse throws if the count field is not an integer.
            var ct = int.Parse(count.text);
            for (int i = 0; i < ct; i++)
            {
                Item.Creat(config);
            }
        }
    }

    public void OnAdd()
    {
        AddItem();
        SingleGameObject<Warehouse>.Instance.Switch(0);
    }

    public void OnClear()
    {
        DataWare.ClearItem();
        SingleGameObject<Warehouse>.Instance.Switch(0);
    }
}
