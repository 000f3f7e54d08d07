/*
 * On each enable, clears addPos and builds one "Per_Board" instance per entry of DataWare.broads,
 * passing the broad to its Home_PerBoard; the singleton Init does nothing.
 */
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.UI;

public class Home_Broad_Manager : SingleGameObject<Home_Broad_Manager>
{
    public Transform addPos;

    protected override void Init()
    {
    }

    private void OnEnable()
    {
        addPos.ClearChild();

        foreach (var item in DataWare.broads)
        {
            var board = SuperResource.GetInstance("Per_Board");
            addPos.SetParentWithLocal(board.transform);
            var mono = board.GetComponent<Home_PerBoard>();
            mono.Init(item);
        }
    }


}
