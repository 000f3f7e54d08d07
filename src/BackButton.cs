/*
 * Saves the game and switches the home page by index. When the current page is 5, the saved item
 * and equipment lists are first cleared and rebuilt from the Warehouse's current contents.
 */
using UnityEngine; 
/// <summary>
///  返回按钮
/// </summary>
public class BackButton : MonoBehaviour
{
    public void OnClick(int index)
    {
        if (SingleGameObject<HomeManager>.Instance.page == 5) 
        {
            DataWare.ClearItem(false);
            var newItems = SingleGameObject<Warehouse>.Instance.GetItems();
            foreach (var item in newItems)
            {
                DataWare.AddItem(item); 
            }

            DataWare.ClearEqp(false);
            var newEqps = SingleGameObject<Warehouse>.Instance.GetEqps();
            foreach (var eqp in newEqps)
            {
                DataWare.AddEqp(eqp, false);
            }
        }
        // Save runs on every click, whether or not the page-5 rebuild happened.
        DataWare.Save(false);
        SingleGameObject<HomeManager>.Instance.Switch(index);
    }
}
