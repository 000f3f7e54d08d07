/*
 * Pops up localized tip text. Each Tips call spawns a tip prefab under this object with the given
 * color, its animator running at the given speed; the short form uses red at speed 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tip : SingleGameObject<Tip>
{

    const string tip = "tip";


    protected override void Init() { }

    public void Tips(string k, Color color, float speed = 1f)
    {
        var go = SuperResource.GetInstance(tip);
        Text text = go.GetComponent<Text>();
        text.text = LanguageConfig.GetContent(k);
        text.color = color;
        SuperTool.SetParentAndZero(transform, go.transform);
        Animator animator = go.GetComponent<Animator>();
        animator.speed = speed;
    }

    public void Tips(string k)
    {
        Tips(k, Color.red);
    }
}
