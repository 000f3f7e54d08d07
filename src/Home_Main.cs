/*
 * Singleton home screen component whose Init does nothing.
 */
using Assets.Scripts.SuperUI;
using UnityEngine;

public class Home_Main : SingleGameObject<Home_Main>
{

    protected override void Init()
    {
    }

}
