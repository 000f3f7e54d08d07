/*
 * Manages one laser's lifetime. StartLaser resets the keep time to MaxTime and fires the beam.
 * TimePass counts down; it stops the beam once 0.5 has passed since the last start and destroys
 * the object when the keep time runs out. A hero sender holds a ClickLimit lock from the start
 * until the stop.
 */
using UnityEngine;


public class LaserKeeper
{
    public const float MaxTime = 3;
    float keepTime;
    float stopTimer = 0;
    readonly GameObject laserObj;
    readonly LaserBase laserBase;
    readonly bool isHero;
    public LaserKeeper(GameObject laser, ISearch sender, ISearch target)
    {
        laserObj = laser;
        laserBase = laserObj.GetComponent<LaserBase>();
        laserBase.Init(sender, target);
        isHero = sender is Hero;
    }

    void ResetTime()
    {
        keepTime = MaxTime;
        stopTimer = 0;
    }

    /// <summary>
    /// Returns true only once the object is destroyed. With steps of 0.2, the beam stops on the
    /// third call and again on every later call until the keep time reaches 0.
    /// </summary>
    public bool TimePass(float time)
    {
        keepTime -= time;
        if (keepTime <= 0)
        {
            Object.Destroy(laserObj);
            return true;
        }
        stopTimer += time;
        if (stopTimer >= 0.5f)
        {
            StopLaser();
        }
        return false;
    }

    public void StartLaser()
    {
        if (isHero)
        {
            ClickLimit.AddLock(this);
        }
        ResetTime();
        laserBase.StartLaser();
    }

    void StopLaser()
    {
        if (isHero)
        {
            ClickLimit.UnLock(this);
        }
        laserBase.StopLaser();
    }
}
