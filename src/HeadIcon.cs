/*
 * Shows one unit's portrait on the action bar. Init turns all three borders off, then lights
 * yellow for a rounder that is not a character, red for a Monster in the Monster camp, and green
 * for a Hero or a Monster in the Hero camp, and copies the sprite from the character's Face. A
 * click focuses the stage on the unit when it is searchable, and a long press logs a monster's AI
 * log only while test control is on.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 显示行动槽上单位的头像
/// </summary>
public class HeadIcon : MonoBehaviour {
    public Image face;

    public GameObject borderCircle_red, borderCircle_green, borderCircle_yellow;
    
    private IRounder runder;
    /// <summary>
    /// 被行动的单位
    /// </summary>
    public void Init(IRounder runder) {
        this.runder = runder;
        borderCircle_red.SetActive(false);
        borderCircle_green.SetActive(false);
        borderCircle_yellow.SetActive(false);

        var isCha = runder as ICharacter;
        // Non-characters keep whatever face sprite the icon already has.
        if (isCha == null) {
            borderCircle_yellow.SetActive(true);
            return;
        }
        if (isCha is Monster) {
            // Monsters in the Hero camp show green; those of the monster camp show red.
            if (isCha.Camp == Camp.Monster) {
                borderCircle_red.SetActive(true);
            }
            else if (isCha.Camp == Camp.Hero) {
                borderCircle_green.SetActive(true);
            }
            face.sprite = isCha.Face.GetComponent<SpriteRenderer>().sprite;
        }
        else if (isCha is Hero) {
            borderCircle_green.SetActive(true);
            face.sprite = isCha.Face.GetComponent<SpriteRenderer>().sprite;
        }
    }

    public void OnClick() {
        var search = runder as ISearch;
        if(search!=null)
             SingleGameObject<Stage>.Instance.Focus(search);
    }

    public void OnLongPress() {
        if (SingleGameObject<GameManager>.Instance.testControl) {
            var mon = runder as Monster;
            if (mon != null) {
                Debug.Log(mon.ai.GetLog());
            }

        }
    }
}
