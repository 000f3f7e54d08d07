/*
 * Anything placed on a MapGrid with a Transform; ICharacter extends it.
 */
using UnityEngine;

public interface ISearch
{
    MapGrid BlowGrid { get; set; }

    Transform GetTransform { get; }
}
