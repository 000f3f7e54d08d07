/*
 * Runs the home screen: shows at most one uiPart panel at a time, refreshes the money label each
 * frame from DataWare.Money plus budget, and opens panel 2 with hero details.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeManager : SingleGameObject<HomeManager>
{
    public Transform[] uiPart;
    public Home_HeroInfrom heroInfrom;
    public Text money;

    public int page;
    public int budget;
    protected override void Init()
    {
        Switch(0);
    }
    private void Update()
    {
        money.text = (DataWare.Money + budget).ToString();
    }

    public int Money
    {
        get { return DataWare.Money + budget; }
    }
    /// <summary>
    /// An out-of-range index hides every panel yet is still stored in page.
    /// </summary>
    public void Switch(int index)
    {
        for (int i = 0; i < uiPart.Length; i++)
        {
            uiPart[i].gameObject.SetActive(i == index);
        }
        page = index;
    }
    public void ShowHeroInform(HeroData data)
    {
        heroInfrom.Init(data);
        Switch(2);
    }
    public void ShowHeroInform(HeroConfig config)
    {
        heroInfrom.Init(config);
        Switch(2);
    }
}
