/*
 * Each frame, copies the main camera's x and y onto this object through SetVector, so it follows
 * the camera across the plane.
 */
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class FollowCamera : MonoBehaviour
{
    private void Update()
    {
        Vector2 pos = Camera.main.transform.position;
        transform.position = transform.position.SetVector(pos.x, pos.y);
    }
}
