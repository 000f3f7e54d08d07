/*
 * Scales this canvas to the main camera and ends the round on E. If the active hero has not acted
 * and still has full movement, a MsgBox asks for confirmation first. Pass advances the round,
 * hides the hero menu and hides the target mask.
 */
using System.Linq;

public class OnScene : SingleGameObject<OnScene>
{
    protected override void Init()
    {
        CameraSize.SetCanvesScale(this.transform, UnityEngine.Camera.main);
    }

    public void E()
    {
        var hero = Hero.AllHeros.FirstOrDefault((h) =>
        {
            return h.Recorder.Active;
        });

        if (hero != null)
        {
            if (!hero.Acted && hero.GetProperty(GameProperty.nmove) == hero.GetProperty(GameProperty.move))
            {
                SingleGameObject<MsgBox>.Instance.SetContent(LanguageConfig.GetContent("tip_no_acted"), Pass);
            }
            else
            {
                Pass();
            }
        }
        else
        {
            Pass();
        }
    }

    void Pass()
    {
        RoundManager.Instance.RoundPass();
        HeroMenu.Instance.Hide();
        TargetSelectMask.Instance.HideMask();
    }

}
