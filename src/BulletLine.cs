/*
 * Moves the bullet with acceleration toward the follow point, facing its direction of travel, and
 * hits when the move completes.
 */
using UnityEngine;


public class BulletLine : BulletBase
{
    public float speed;
    protected override void Fly()
    {
        MoveArgs arg = MoveArgs.CreateMoveArg(transform, GetFollow(), speed);
        arg.acceleration = 5f;
        arg.faceTo = true;
        arg.rotateSpeed = -1f;

        // OnHit destroys this bullet, so the move's callback is the bullet's last action.
        arg.callback = (r) =>
        {
            OnHit();
        };
        SuperTool.MoveTo2D(arg);
    }

    protected override void ExUpdate()
    {


    }

    protected override void ExOnDestroy()
    {
    }
}
