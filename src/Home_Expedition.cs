/*
 * Drives the expedition setup screen: choosing heroes, carrying paid potions, showing a success
 * rate and launching the task. Init(perTask) rebuilds the empty slots, one card per saved hero and
 * the potion shop; clicking a card moves it between the roster and the going row. Update
 * recomputes the rate whenever the going count or the potions change. GO loads the battlefield
 * scene with the chosen heroes, while GO2 settles the task at once by a random roll against the
 * rate. Potion counts are kept in DataWare.PharmacyDic, and their cost in HomeManager's budget.
 */
using Assets.Scripts.SuperUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
///  该ui用于选择英雄
/// </summary>
public class Home_Expedition : SingleGameObject<Home_Expedition>
{
    public const string emptyHero = "emptyHero";

    public const string text_hero_max = "text_hero_max";
    public const string text_noHero = "text_noHero";


    //子节点
    public Transform emptyHeroFramePos;
    public Transform heroGoFramePos;
    public Transform allHeroFramePos;
    public Text energyCost;
    public GameObject pharmacyRoot;
    public Text pharmacyMax;
    public Transform pharmacyFrameCarry;
    public Transform pharmacyFrameSelect;
    public SuperButton expeditionButton;
    public SuperButton appointedButton;
    public Text successRate;
    public SuperTrigger trigger;
    public GameObject diffMode;
    /// <summary>
    /// Total potions carried across all kinds. It is capped by taskConfig.pharmacy_max and reset to
    /// 0 in OnDisable.
    /// </summary>
    int pharmacyCount;
    /// <summary>
    /// 远征任务的配置
    /// </summary>
    public TaskConfig taskConfig;
    //挑战任务
    Home_PerTask perTask;
    /// <summary>
    /// Going-row count at the last rate computation. Together with phmarcyChange, it lets Update
    /// skip frames where nothing changed.
    /// </summary>
    int lastHeroCount;
    bool phmarcyChange;
    List<Pharmacy> usingPharmacys = new List<Pharmacy>();
    /// <summary>
    /// Heroes chosen at launch. GoAction or GO2 fills it, and GameInit reads it after the scene
    /// loads.
    /// </summary>
    List<HeroData> heroDatas = new List<HeroData>();
    /// <summary>
    /// Last computed success rate, clamped to 0..1 and used by the roll in GO2.
    /// </summary>
    float rate;
    protected override void Init()
    {

    }

    /// <summary>
    /// 进入界面
    /// </summary>
    public void Init(Home_PerTask perTask)
    {
        this.perTask = perTask;
        this.taskConfig = perTask.config; 
        
        trigger.IsOn = DataWare.CheckDiffMode(taskConfig);
        //初始化英雄选择区
        SuperTool.ClearChild(emptyHeroFramePos);
        SuperTool.ClearChild(heroGoFramePos);
        SuperTool.ClearChild(allHeroFramePos);


        // Creates one empty slot per allowed hero. The slot count later caps how many cards can
        // join the going row.
        for (int i = 0; i < taskConfig.max_hero; i++)
        {
            GameObject perEGo = SuperResource.GetInstance(emptyHero);
            SuperTool.SetParentAndZero(emptyHeroFramePos, perEGo.transform);

        }

        foreach (var actData in DataWare.heroDatas)
        {

            actData.CheckEnergy();
            GameObject perHeroGo = SuperResource.GetInstance("Home_PerHero");
            SuperTool.SetParentAndZero(allHeroFramePos, perHeroGo.transform); 
            Home_PerHero phero = perHeroGo.GetComponent<Home_PerHero>();

            // A card in the roster joins the going row only if the hero has at least energy_cost
            // energy and a slot is free. A card in the going row goes back to the roster.
            phero.Init(actData, () =>
            {
                if (perHeroGo.transform.parent == allHeroFramePos)
                {
           
                    if (actData.actProperty[GameProperty.nenergy] < taskConfig.energy_cost)
                    {
                        Tip.Instance.Tips("tip_not_enough_energy");
                        return;
                    }

                    if(heroGoFramePos.childCount < emptyHeroFramePos.childCount)
                    {
                        //没达到上限 ，可以添加进来
                        SuperTool.SetParentAndZero(heroGoFramePos, perHeroGo.transform);
                    }
                    else
                    {
                        Tip.Instance.Tips(Home_Expedition.text_hero_max);
                    }
                  
                }
                else if (perHeroGo.transform.parent == heroGoFramePos)
                {
                    SuperTool.SetParentAndZero(allHeroFramePos, perHeroGo.transform);
                }
            }, true);
        }

        energyCost.text = string.Format("{0}{1}", LanguageConfig.GetContent("text_energy_use"), taskConfig.energy_cost);
        SuperTool.ClearChild(pharmacyFrameCarry);
        SuperTool.ClearChild(pharmacyFrameSelect);
        usingPharmacys.Clear();

        // Clears the shared potion counts on entry. Each shop card's click then buys through
        // AddPharmacy.
        DataWare.PharmacyDic.Clear();
        foreach (var ph in taskConfig.pharmacys)
        {
            GameObject go = SuperResource.GetInstance("pharmacy");
            Pharmacy pharmacy = go.GetComponent<Pharmacy>();
            pharmacy.Init(ph, (p) =>
            {
                AddPharmacy(p.config);
            });
            SuperTool.SetParentAndZero(pharmacyFrameSelect, go.transform);
        }

        pharmacyMax.text = string.Format("{0}{1}/{2}", LanguageConfig.GetContent("text_pharmacy_max"), 0, taskConfig.pharmacy_max);

        // The difficulty toggle shows only for tasks at the current star level with diff 2.
        diffMode.SetActive(perTask.config.task_level == DataWare.StarLevel && perTask.config.diff == 2);

    }

    void OnEnable()
    {
        successRate.enabled = true;
        successRate.text = string.Format("{0} {1}", LanguageConfig.GetContent("text_success"), 0 + "%");
    }

    void OnDisable()
    {
        // Leaving the screen discards the pending potion cost and the carried count.
        SingleGameObject<HomeManager>.Instance.budget = 0;
        pharmacyCount = 0;
    }

    void Update()
    {
        int heroCount = heroGoFramePos.childCount;
        // Skips the work unless potions changed or the going count moved since the last
        // computation.
        if ((!phmarcyChange) && (lastHeroCount == heroCount))
        {
            return;
        }

        lastHeroCount = heroCount;

        if (heroCount <= 0)
        {
            expeditionButton.ButtonState = SupperButtonState.Failure;
            appointedButton.ButtonState = SupperButtonState.Failure;
            successRate.text = string.Format("{0} {1}", LanguageConfig.GetContent("text_success"), 0 + "%");
            return;
        }
        else
        {
            expeditionButton.ButtonState = SupperButtonState.Normal;
        }

        List<HeroData> heroDatas = new List<HeroData>();
        for (int i = 0; i < heroCount; i++)
        {
            HeroData data = heroGoFramePos.GetChild(i).GetComponent<Home_PerHero>().heroData;
            heroDatas.Add(data);
        }
        
        // Emergency tasks always get rate 0; otherwise AppointedRateConfig derives it from the
        // heroes, the task and the potion count.
        rate = perTask.saver.emerg ? 0 : 
            AppointedRateConfig.GetRate(heroDatas, taskConfig, pharmacyCount);

        if (rate > 1)
        {
            rate = 1;
        }
        else if (rate < 0)
        {
            rate = 0;
        }
        // The appointed button is enabled only above 50%, e.g. 0.51 gives 51 and enables it, while
        // 0.50 gives 50 and does not.
        appointedButton.ButtonState = (((int)(rate * 100) > 50) ? SupperButtonState.Normal : SupperButtonState.Failure);
        successRate.text = string.Format("{0} {1}", LanguageConfig.GetContent("text_success"), (int)(rate * 100) + "%");
        phmarcyChange = false;

    }

    /// <summary>
    /// Buys one potion of a kind. It is refused if Money is below the price or if the total would
    /// pass pharmacy_max. The first potion of a kind creates a carried card whose click calls
    /// ReduceAddPharmacy; later ones only raise the count. Each purchase lowers budget by the
    /// price.
    /// </summary>
    void AddPharmacy(PharmacyConfig pharmacyConfig)
    {
        if (SingleGameObject<HomeManager>.Instance.Money < pharmacyConfig.sell)
        {
            Tip.Instance.Tips("text_not_enought_money");
            return;
        }

        if (pharmacyCount + 1 > taskConfig.pharmacy_max)
        {
            Tip.Instance.Tips("tip_max_pharmacy");
            return;
        }

        if (!DataWare.PharmacyDic.ContainsKey(pharmacyConfig))
        {
            DataWare.PharmacyDic.Add(pharmacyConfig, 0);
            GameObject go = SuperResource.GetInstance("pharmacy");
            Pharmacy pharmacy = go.GetComponent<Pharmacy>();
            pharmacy.Init(pharmacyConfig, (p) =>
            {
                ReduceAddPharmacy(p.config);
            });
            SuperTool.SetParentAndZero(pharmacyFrameCarry, go.transform);
            usingPharmacys.Add(pharmacy);
        }

        Pharmacy usingP = usingPharmacys.Find((pharmacy) => { return pharmacy.config == pharmacyConfig; });
        usingP.SetNum(++DataWare.PharmacyDic[pharmacyConfig]);
        SingleGameObject<HomeManager>.Instance.budget -= pharmacyConfig.sell;
        pharmacyMax.text = string.Format("{0}{1}/{2}", LanguageConfig.GetContent("text_pharmacy_max"), ++pharmacyCount, taskConfig.pharmacy_max);
        phmarcyChange = true;
    }

    /// <summary>
    /// Undoes one purchase. The kind's count drops, its carried card is destroyed when the count
    /// reaches zero, and the price and total count are given back. A kind that is not in
    /// PharmacyDic throws ArgumentException.
    /// </summary>
    void ReduceAddPharmacy(PharmacyConfig pharmacyConfig)
    {
        if (!DataWare.PharmacyDic.ContainsKey(pharmacyConfig))
        {
            throw new System.ArgumentException();
        }

        Pharmacy usingP = usingPharmacys.Find((pharmacy) => { return pharmacy.config == pharmacyConfig; });
        usingP.SetNum(--DataWare.PharmacyDic[pharmacyConfig]);

        if (DataWare.PharmacyDic[pharmacyConfig] <= 0)
        {
            Destroy(usingP.gameObject);
            usingPharmacys.Remove(usingP);
            DataWare.PharmacyDic.Remove(pharmacyConfig);
        }
        SingleGameObject<HomeManager>.Instance.budget += pharmacyConfig.sell;
        pharmacyMax.text = string.Format("{0}{1}/{2}", LanguageConfig.GetContent("text_pharmacy_max"), --pharmacyCount, taskConfig.pharmacy_max);
        phmarcyChange = true;
    }

    public void GO()
    {
        int heroCount = heroGoFramePos.childCount;

        // With fewer heroes than max_hero, MsgBox asks for confirmation before GoAction runs; a
        // full team launches directly.
        if (heroCount < taskConfig.max_hero)
        {
            SingleGameObject<MsgBox>.Instance.SetContent(LanguageConfig.GetContent("msgbox_hero_not_enought"),  GoAction);
        }
        else
        {
            GoAction();
        }
    }

    void GoAction()
    {
        // The loop runs before the empty check. With no heroes it does nothing, and the tip
        // returns early.
        heroDatas.Clear();
        int heroCount = heroGoFramePos.childCount;
        for (int i = 0; i < heroCount; i++)
        {
            HeroData data = heroGoFramePos.GetChild(i).GetComponent<Home_PerHero>().heroData;
            heroDatas.Add(data);
            data.actProperty[GameProperty.nenergy] -= taskConfig.energy_cost;
            data.PrepareExpediton();
            data.Save();
        }

        if (heroCount <= 0)
        {
            Tip.Instance.Tips(Home_Expedition.text_noHero);
            return;
        }


        // Emergency tasks stay in the task list; other tasks are removed once launched.
        if (!perTask.saver.emerg)
        {
            //从可远征列表中移除
            Home_Task_Manager.RemoveTask(perTask);
        }
        
        // GameInit runs when the switch to the battlefield scene finishes, using the heroDatas
        // filled above.
        SuperTimer.CoroutineStart(GameStateManager.Switch("battlefield", (op)=> { GameInit(op); }), "GO");

        // Writes HomeManager's Money into the saved data and zeroes the budget.
        DataWare.Money = SingleGameObject<HomeManager>.Instance.Money;
        SingleGameObject<HomeManager>.Instance.budget = 0;
    }

    /// <summary>
    /// Settles the task without a battle. It spends energy and removes the task as GoAction does,
    /// but without the empty check. Stage then records the task, and a roll below rate wins, e.g.
    /// rate 0.7 wins on r 0.35 and loses on r 0.8.
    /// </summary>
    public void GO2()
    {
        heroDatas.Clear();
        int heroCount = heroGoFramePos.childCount;
        for (int i = 0; i < heroCount; i++)
        {
            HeroData data = heroGoFramePos.GetChild(i).GetComponent<Home_PerHero>().heroData;
            heroDatas.Add(data);
            data.actProperty[GameProperty.nenergy] -= taskConfig.energy_cost;
            data.PrepareExpediton();
            data.Save();
        }

        if (!perTask.saver.emerg)
        {
            //从可远征列表中移除
            Home_Task_Manager.RemoveTask(perTask);
        }

        DataWare.Money = SingleGameObject<HomeManager>.Instance.Money;
        SingleGameObject<HomeManager>.Instance.budget = 0;

        Stage.taskConfig = taskConfig;
        Stage.taskSaver = perTask.saver;

        float r = Random.Range(0f, 1f);
        if (r < rate)
        {
            Stage.Cheating_Win();
        }
        else
        {
            Stage.Cheating_Lost(false);
        }
    }

    /// <summary>
    /// Builds one Hero per chosen HeroData, in list order, and hands them with the task saver to
    /// Stage to create the room.
    /// </summary>
    void GameInit(AsyncOperation op)
    {
        List<Hero> heros = new List<Hero>();
        foreach (var hd in heroDatas)
        {
            GameObject heroGo = SuperResource.GetInstance("Hero");
            Hero h = heroGo.GetComponent<Hero>();
            h.Init(hd);
            heros.Add(h);
        }

        Stage.Instance.CreatRoom(perTask.saver, heros);
    }

    public void OnDiffModeClick(bool isOn)
    {
        DataWare.DiffMode = isOn;
    }
}
