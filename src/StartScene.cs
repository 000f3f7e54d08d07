/*
 * Title screen: Awake sets the loading scene name to "load", Start shows keyVersion@saveIndex, and
 * OnClick starts the switch to "home" under the key "home".
 */
using UnityEngine;
using UnityEngine.UI;

public class StartScene : MonoBehaviour 
{

    public Text verText;

    private void Awake()
    {
        GameStateManager.loadSceneName = "load";
    }


    private void Start()
    {
        verText.text = string.Format("{0}@{1}", SingleGameObject<GameManager>.Instance.keyVersion, SingleGameObject<GameManager>.Instance.saveIndex);
    }



    public void OnClick()
    {
        SuperTimer.CoroutineStart(GameStateManager.Switch("home"),"home");
    }

    private void OnGUI()
    {
    }
}
