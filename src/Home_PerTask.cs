/*
 * Displays one task card. Init resolves the TaskConfig from the Task_Saver, fills the difficulty,
 * hero, round, gold and energy texts, and builds reward previews. Update then colours the card and
 * counts down until the task times out. Expiry and outside removal both go through DestroySelf,
 * which unlinks the Task_Saver from the owning Broad and deletes its save. OnClick hands this card
 * to Home_Expedition.
 */
using Assets.Scripts.SuperUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Home_PerTask : MonoBehaviour
{
    public Image bg;

    public Color[] color;

    public TaskConfig config;

    public Text difficulty;

    public Text maxHero;

    public Text roundLimit;

    public Text goldReward;

    public Text energyCost;

    public Text limitTime;

    public Transform fixRewardPos;

    public Transform randomRewardPos;

    Broad blowBroad;

    public Task_Saver saver;

    public void Init(Task_Saver saveData, Broad blowBroad)
    {
        config = ConfigDataBase.GetData<TaskConfig>(saveData.taskId, true);
        this.blowBroad = blowBroad;
        saver = saveData;
        // Only diff values 0, 1 and 2 set a label; any other value leaves the difficulty text
        // unchanged.
        if (config.diff == 0)
        {
            difficulty.text = LanguageConfig.GetContent("text_简单");
        }
        else if (config.diff == 1)
        {
            difficulty.text = LanguageConfig.GetContent("text_普通");
        }
        else if (config.diff == 2)
        {
            difficulty.text = LanguageConfig.GetContent("text_困难");
        }
        maxHero.text = LanguageConfig.GetContent("text_max_hero") + config.max_hero;
        roundLimit.text = LanguageConfig.GetContent("text_round_limit") + config.round_limit;
        goldReward.text = LanguageConfig.GetContent("text_gold_reward") + config.gold_reward;
        energyCost.text = LanguageConfig.GetContent("text_energy_cost") + config.energy_cost;

        fixRewardPos.ClearChild();
        foreach (var item in saveData.itemFixDropList)
        {
            var itemConfig = ConfigDataBase.GetData<ItemConfig>(item, true);
            GameObject itemInWareObj = SuperResource.GetInstance("ItemWithName");
            fixRewardPos.SetParentWithLocal(itemInWareObj.transform);
            ItemWithName itemIWare = itemInWareObj.GetComponent<ItemWithName>();
            itemIWare.Init(itemConfig);
        }
        randomRewardPos.ClearChild();
        if (config.equips != null)
        {
            for (int i = 0; i < config.equips.Count(); i++)
            {
                GameObject eqpInWareObj = SuperResource.GetInstance("EqpInWare");
                eqpInWareObj.transform.localScale = new Vector3(0.85f, 0.85f, 1);
                // The equipment preview is drawn at 0.85 scale and its SuperDrag is removed, so it
                // cannot be dragged.
                Destroy(eqpInWareObj.GetComponent<SuperDrag>());
                randomRewardPos.SetParentWithLocal(eqpInWareObj.transform);
                EqpInWare eqpIWare = eqpInWareObj.GetComponent<EqpInWare>();
                // The shown quality is the first column of row i with a positive weight, so row
                // [0, 0, 5, 1] shows quality 2; a row with no positive weight falls back to 0.
                int q = 0;
                for (int j = 0; j < config.quality_weight.Count(i); j++)
                {
                    if (config.quality_weight[i, j] > 0)
                    {
                        q = j;
                        break;
                    }
                }
                eqpIWare.Init(config.equips[i], config.eqp_level, q);
                eqpIWare.ShowName(true, q);
            }

        }
    }

    void Update()
    {
        if (saver.emerg)
        {
            bg.color = color[1];
            limitTime.color = color[1];
            limitTime.text = LanguageConfig.GetContent("text_emergency");
        }
        else
        {
            bg.color = color[0];
            limitTime.color = color[0];
            // Remaining time is time_out × 60 minus TimePass(regTime, 0); e.g. time_out 30 and a
            // passed value of 1700 leave s = 100, which GameTimeFormat renders.
            int s = (int)(config.time_out * 60 - SuperTimer.TimePass(saver.regTime, 0));
            if (s <= 0)
            {
                Clear();
                // Destroy takes effect at the end of the frame, so returning here skips writing
                // text on an object already marked for removal.
                return;
            }
            var formatTime = SuperTimer.GameTimeFormat(s);
            limitTime.text = string.Format("{0}{1}", LanguageConfig.GetContent("text_limit_time"), formatTime);
        }
    }

    void Clear()
    {
        DestroySelf();
        Destroy(gameObject);
    }

    /// <summary>
    /// 外部或手动使用时，销毁
    /// </summary>
    public void DestroySelf()
    {
        // Removes the saver from the Broad given to Init, saves the board, then deletes the task's
        // own save; the GameObject is left alone, and Clear destroys it separately.
        blowBroad.saver.tasks.Remove(saver);
        blowBroad.saver.Save(false);
        saver.DeleteSelf();
    }

    public void OnClick()
    {
        // Switches the home view to index 4 before initialising Home_Expedition with this card.
        HomeManager.Instance.Switch(4);
        Home_Expedition.Instance.Init(this);
    }



}
