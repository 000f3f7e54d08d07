/*
 * The end-of-battle result panel. OnEnable hides the content and the gold line. Victory or Failed
 * then shows the panel with the matching title, and Victory also clears earlier reward items.
 * AddItem and SetGold fill in the rewards, Show reports whether the panel is up, and OK hides it
 * and switches to the home scene.
 */
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.UI;

public class Settlement : SingleGameObject<Settlement>
{
    public GameObject content;
    public GameObject titleWin;
    public GameObject titleLoss;
    public Transform addPos;
    public Text goldReward;
    public Text lossText;
        
    protected override void Init()
    {
        CameraSize.SetCanvesScale(this.transform, Camera.main);
    }

    public bool Show
    {
        get { return content.activeSelf; }
    }

    private void OnEnable()
    {
        content.SetActive(false);
        goldReward.transform.parent.gameObject.SetActive(false);
    }

    public void Victory()
    {
        SuperTool.ClearChild(addPos);
        content.SetActive(true);
        titleWin.SetActive(true);
        titleLoss.SetActive(false);
        lossText.enabled = false;
    }

    public void Failed(bool inBattle)
    { 
        content.SetActive(true);
        titleWin.SetActive(false);
        titleLoss.SetActive(true);
        // The defeat text is shown only when the loss came from battle.
        lossText.enabled = inBattle;
        lossText.text = LanguageConfig.GetContent("text_战败");
    }

    public void OnClickOk()
    {
        content.SetActive(false);
        SuperTimer.CoroutineStart(GameStateManager.Switch("home"), "SwitchHome");
    }

    public void AddItem(GameObject item)
    {
        SuperTool.SetParentWithLocal(addPos, item.transform);
    }

    public void SetGold(int value)
    {
        goldReward.transform.parent.gameObject.SetActive(true);
        goldReward.text = value.ToString();
    }
}
