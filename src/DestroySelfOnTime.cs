/*
 * Destroys its GameObject once time seconds have passed after Start.
 */
using System.Collections;
using UnityEngine;

public class DestroySelfOnTime : MonoBehaviour
{
    public float time;
	IEnumerator Start () {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
	}
}
