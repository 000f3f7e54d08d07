/*
 * Holds one shared character list; reading AllCharacters first drops every Dead entry, and Add
 * goes through it, so pruning happens on each access.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeadReason
{
    public ICharacter who;
    public ICharacter killer;

    public DeadReason()
    { }
}
public class CharacterManager : SingleObject<CharacterManager>
{
    public List<ICharacter> AllCharacters
    {
        get
        {
            for (int i = 0; i < allCharacters.Count; i++)
            {
                if (allCharacters[i].Dead)
                {
                    // i-- keeps the index on the element that shifts into slot i.
                    allCharacters.RemoveAt(i--);
                }
            }
            return allCharacters;
        }
    }

    protected override void Init()
    {
    }

    public void Add(ICharacter cha)
    {
        AllCharacters.Add(cha);
    }

    private readonly List<ICharacter> allCharacters = new List<ICharacter>();
}
