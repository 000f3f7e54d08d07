/*
 * Shows a random tip from ParameterConfig.Data.random_tip in the Text, changing it after each
 * SuperTimer.WaitTime(8) while enabled. OnDisable stops the endless loop via CoroutineStop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomTip : MonoBehaviour
{
    public Text content;
    
    List<LanguageConfig> languages;

    void Awake()
    {
        languages = ParameterConfig.Data.random_tip.ToList();
    }

    private void OnEnable()
    {
        SuperTimer.CoroutineStart(Run(), this);
    }

    private void OnDisable()
    {
        SuperTimer.CoroutineStop(this);
    }

    IEnumerator Run()
    {
        while (true)
        {
            content.text = languages.RandomElement().ToString();
            yield return SuperTimer.WaitTime(8);
        }
    }
}
