/*
 * Shows the configured sell price, read either from an Equip or from an EquipConfig.
 */
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.UI;

public class EqpInformPart_Sell : MonoBehaviour
{
    public Text value;
    public void Init(Equip e)
    {
        value.text = e.config.sell.ToString();
    }

    public void Init(EquipConfig c)
    {
        value.text = c.sell.ToString();
    }
}
