/*
 * Base class for flying effects. SetFollow creates a helper object that copies the target's x and
 * y each frame while keeping its own z, and it stays at the last position once the target is
 * destroyed. Subclasses hook in through ExUpdate and ExOnDestroy, and the helper is destroyed
 * along with the effect.
 */
using UnityEngine;

public abstract class FlyBase : MonoBehaviour
{
    public FlyType flyType;
    GameObject realFollow;
    Transform followTransform;
    protected Transform GetFollow()
    {
        return realFollow.transform;
    }
    protected void SetFollow(Transform t)
    {
        realFollow = new GameObject("realFollow");
        followTransform = t;
        realFollow.transform.position = SuperTool.SetVector(realFollow.transform.position, t.position.x, t.position.y);
    }

    void Update()
    {
        if (followTransform != null)
        {
            realFollow.transform.position = SuperTool.SetVector(realFollow.transform.position, followTransform.position.x, followTransform.position.y);
        }
        ExUpdate();
    }
    void OnDestroy()
    {
        Destroy(realFollow);
        ExOnDestroy();
    }
    protected abstract void ExUpdate();
    protected abstract void ExOnDestroy();
}
