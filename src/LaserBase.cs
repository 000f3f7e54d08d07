/*
 * A laser-type flying object that copies its sender's x and y every update and follows the
 * target's transform. StartLaser and StopLaser forward to the Laser component fetched in Init, so
 * Init must run first.
 */
using UnityEngine;

public class LaserBase : FlyBase
{
    protected ISearch sender;
    protected ISearch target;
    Laser laser;
    public LaserBase()
    {

    }
    public void Init(ISearch sender, ISearch target)
    {
        this.sender = sender;
        this.target = target;
        // Only x and y come from the sender; the laser's own z is kept.
        transform.position = transform.position.SetVector(sender.GetTransform.position.x, sender.GetTransform.position.y);
        transform.SetParent(SingleGameObject<Stage>.Instance.transform);
        flyType = FlyType.Laser;

        SetFollow(target.GetTransform);
        laser = GetComponent<Laser>();
    }

    public void StartLaser()
    {
        laser.Fire(GetFollow());
    }

    public void StopLaser()
    {
        laser.Stop();
    }

    protected override void ExUpdate()
    {
        transform.position = transform.position.SetVector(sender.GetTransform.position.x, sender.GetTransform.position.y);
    }
    protected override void ExOnDestroy()
    {
    }
}
