/*
 * Selling and drop-target feedback. OnClickSell asks for confirmation, then sells every entry of
 * DataWare.items with Rank at or below 0.65 and reopens the warehouse item page. The static Sell
 * overloads add the sell price to DataWare.Money and remove one item or one equipment piece.
 * OnEnter enlarges the object to 1.2, and OnExit or OnDorp restores its scale.
 */
using Assets.Scripts.SuperUI;
using UnityEngine;

public class Seller : MonoBehaviour
{
    public void OnClickSell()
    {
        SingleGameObject<MsgBox>.Instance.SetContent(LanguageConfig.GetContent("text_click_sell"), () =>
        {
            for (int i = 0; i < DataWare.items.Count; i++)
            {
                if (DataWare.items[i].Rank <= 0.65f)
                {
                    DataWare.Money += DataWare.items[i].config.sell;
                    DataWare.items[i].DestroySelf();
                    DataWare.RemoveItem(DataWare.items[i]);
                    // The decrement keeps i on the same index after RemoveItem, so the next entry
                    // is tested too.
                    i--;
                }
            }
            SingleGameObject<Warehouse>.Instance.Switch(0);
        });
    }

    public static void Sell(Item item)
    {
        DataWare.Money += item.config.sell;
        DataWare.RemoveItem(item);
        item.DestroySelf();
    }

    public static void Sell(Equip eqp)
    {
        DataWare.Money += eqp.config.sell;
        DataWare.RemoveEqp(eqp);
        eqp.DestroySelf();
    }

    public void OnEnter()
    {
        transform.localScale = new Vector3(1.2f, 1.2f, 1);
    }

    public void OnExit()
    {
        transform.localScale = Vector3.one;
    }

    public void OnDorp()
    {
        transform.localScale = Vector3.one;
    }
}
