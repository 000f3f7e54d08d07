/*
 * Race row: Init shows only the object at the type's index, with the localized name from the key
 * at that same index. Its comparer always returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.SuperUI;

public class RacePair : MonoBehaviour,ISupperLayoutComparer
{

    public GameObject[] race;
    public string[] LanguageKeys;
    public Text text;


    public void Init(CharacterType type)
    {
        for (int i = 0; i < race.Length; i++)
        {
            race[i].SetActive(i == (int)type);
        }

        text.text = LanguageConfig.GetContent(LanguageKeys[(int)type]);
    }

    public bool SortCompear(GameObject compearObj)
    {
        return false;
    }
}
