/*
 * Base class for anything that stands on a MapGrid. The BlowGrid setter keeps a two-way link: it
 * clears the old cell's onto, points the new cell's onto at this object, calls the OnSetGrid hook
 * and posts BlowGridChage. MoveTo changes the cell at once, animates toward it, and snaps into
 * place with RecoveryPostion when it arrives.
 */
using UnityEngine;


public abstract class Onto : MonoBehaviour
{
    private MapGrid blowGrid;
    public MapGrid BlowGrid
    {
        get
        {
            return blowGrid;
        }
        set
        {
            if (blowGrid != null)
            {
                blowGrid.onto = null;
            }
            blowGrid = value;
            blowGrid.onto = this;
            OnSetGrid(value);
            MessengerCenter<Onto>.Post(MSG_Onto.BlowGridChage, this, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    protected virtual void OnSetGrid(MapGrid grid)
    {
    }

    /// <summary>
    /// Type 0 makes the object a child of ontoPos at its origin. Type 1 parents it to the Stage at
    /// ontoPos's x and y, keeping its own z. Type 2 parents it to ontoPos, keeping its own x and y
    /// and taking ontoPos's z.
    /// </summary>
    public void RecoveryPostion(short type = 0)
    {
        var par = this.BlowGrid.ontoPos;

        if (type == 0)
        {
            SuperTool.SetParentAndZero(par, this.transform, 0, true);
            this.transform.localPosition = Vector3.zero;
        }
        else if (type == 1)
        {
            this.transform.SetParent(SingleGameObject<Stage>.Instance.transform);
            var pos = par.position;
            pos.z = this.transform.position.z;
            this.transform.position = pos;
        }
        else if (type == 2)
        {
            this.transform.SetParent(par);
            var pos = this.transform.position;
            pos.z = par.position.z;
            this.transform.position = pos;
        }
    }

    public void MoveTo(MapGrid targetGrid, short type = 0, float speed = 20)
    {
        // Occupancy changes before the animation starts, so the target cell reports its new onto
        // while the object is still moving.
        BlowGrid = targetGrid;


        MoveArgs move = MoveArgs.CreateMoveArg(this.gameObject, targetGrid.gameObject,speed);
        move.callback = (o) =>
        {
            this.RecoveryPostion(type);
        };
        SuperTool.MoveTo2D(move);
    }
}
