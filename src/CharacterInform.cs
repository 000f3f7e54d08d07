/*
 * Character detail panel with switchable pages. Show fills a property frame, one StateInform per
 * state and one SkillInform per active and passive skill, then selects a page in both the pages
 * and the toggle group. Close destroys those entries and hides the panel; it also runs at Init, so
 * the panel starts hidden.
 */
using UnityEngine;



public class CharacterInform : SingleGameObject<CharacterInform>
{
    public const string StateInform = "StateInform";
    const string SkillInform = "SkillInform";

    public GameObject[] pages;
    public Transform stateFramePos;
    public Transform skillFramePos;
    public PropertyFrame propertyFrame;
    public SuperToggleGroup group;

    /// <summary>
    /// Starts at -1 so that the first Switch always activates a page.
    /// </summary>
    int page = -1;


    protected override void Init()
    {
        Close();
    }

    public bool Open { get; private set; }

    #region 点击响应
    public void On_Click(int index)
    {
        Switch(index);
    }
    void Switch(int page)
    {
        // Selecting the current page again leaves the pages untouched.
        if (page == this.page)
        {
            return;
        }
        this.page = page;
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].SetActive(i == page);
        }
    }
    #endregion

    #region 生成界面
    public void Show(ICharacter cha, int page = 0)
    {
        // Shown for another character while open, the panel first drops the last one's entries.
        if (Open)
        {
            Close();
        }
        if (!Open)
        {
            gameObject.SetActive(true);
        }
        Open = true;
        //先加载人物属性
        propertyFrame.Init(cha);
        //状态初始化
        foreach (var it in cha.StatesContainer)
        {
            var tem = SuperResource.GetInstance(StateInform);
            var ss = tem.GetComponent<StateInform>();
            ss.Init(it);
            SuperTool.SetParentAndZero(stateFramePos, tem.transform);
        }
        //技能初始化
        foreach (var it in cha.ActiveSkills)
        {
            var tem = SuperResource.GetInstance(SkillInform);
            var ss = tem.GetComponent<SkillInform>();
            ss.Init(it);
            SuperTool.SetParentAndZero(skillFramePos, tem.transform);
        }
        foreach (var it in cha.PassiveSkills)
        {
            var tem = SuperResource.GetInstance(SkillInform);
            var ss = tem.GetComponent<SkillInform>();
            ss.Init(it);
            SuperTool.SetParentAndZero(skillFramePos, tem.transform);
        }
        Switch(page);
        // Keeps the toggle group's selection in step with the page shown.
        group.TurnOnByIndex = page;
    }

    public void Close()
    {
        Open = false;
        // Destroy waits until the end of the frame, so the count read first and the indices stay
        // valid through the loop.
        int stateCount = stateFramePos.childCount;
        for (int i = 0; i < stateCount; i++)
        {
            Destroy(stateFramePos.GetChild(i).gameObject);
        }
        int skillCount = skillFramePos.childCount;
        for (int i = 0; i < skillCount; i++)
        {
            Destroy(skillFramePos.GetChild(i).gameObject);
        }

        gameObject.SetActive(false);
    }
    #endregion
}
