/*
 * Receiver of touch callbacks (down, up, click, long click, long press, drag), each given a
 * TouchInfrom, plus its Transform and an Occlusion flag.
 */
using UnityEngine;

public interface ISuperTouchRecever
{
    void On_MouseDown(TouchInfrom tf);

    void On_MouseUp(TouchInfrom tf);

    void On_Click(TouchInfrom tf);

    void On_LongClick(TouchInfrom tf);

    void On_LongPress(TouchInfrom tf);

    void On_Drag(TouchInfrom tf);

    Transform GetTransform { get; }

    bool Occlusion { get; }
}
