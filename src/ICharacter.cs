/*
 * Contract for a battle character. It combines IRounder and ISearch with identity, camp, grid
 * position, skills, states, properties and damage handling.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ICharacter : IRounder, ISearch
{
    string Name { get; }

    int Level { get; }

    GameObject Face { get; set; }

    Camp Camp { get; set; }

    bool Dead { get; set; }

    void AddToCharacterManager();

    void OnMove(MapGrid grid);

    /// <summary>
    /// new hides the ISearch member of the same signature; one public property on an implementing
    /// class satisfies both.
    /// </summary>
    new MapGrid BlowGrid { get; set; }

    List<IActiveSkill> ActiveSkills { get; }

    List<PassiveSkill> PassiveSkills { get; }

    Damage UnderAttack(Damage dmg);

    void OnMelle(ISearch tar);

    new Transform GetTransform { get; }

    CharacterType CharacterType { get; }

    StatesContainer StatesContainer { get; }

    Bubble Bubble { get; }

    string ToString();

    Property Property { get; }

    /// <summary>
    /// Properties can be read or written by string name or by GameProperty, with inc defaulting to
    /// true.
    /// </summary>
    void SetProperty(string pro, float value, bool inc = true);

    void SetProperty(GameProperty pro, float value, bool inc = true);

    float GetProperty(string pro, bool inc = true);

    float GetProperty(GameProperty pro, bool inc = true);

    void OnMoveConsumption();

    bool Acted { get; set; }
}
