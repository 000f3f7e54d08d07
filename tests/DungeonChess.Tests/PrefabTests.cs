/*
 * Checks every prefab listed in Prefabs. Each one must load by name through SuperResource, carry
 * the named component type on its root object, and hold component references only into the copy
 * made from it. Prefabs yields the name/component pairs as xUnit theory rows. The theory makes a
 * copy under an inactive holder, walks the public fields of every MonoBehaviour in the copy, and
 * destroys the holder at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DungeonChess.Tests
{
    public class PrefabTests
    {
        // Each prefab the code instantiates by name, with the component its user takes from it.
        public static IEnumerable<object[]> Prefabs()
        {
            // Each row is the prefab name and then the type name of a component on the prefab
            // root. The type is matched by Type.Name alone, so several prefabs can share a plain
            // type such as Image or SpriteRenderer.
            string[][] rows =
            {
                new[] { "tip", "Text" }, new[] { "Hero", "Hero" }, new[] { "Monster", "Monster" }, new[] { "Grid", "MapGrid" },
                new[] { "CarryMasker", "CarryMasker" }, new[] { "Organs", "Organs" }, new[] { "HeadIcon", "HeadIcon" },
                new[] { "RoundCounter", "CounterIcon" }, new[] { "SkillFrame", "SkillFrame" }, new[] { "SkillInform", "SkillInform" },
                new[] { "StateInform", "StateInform" }, new[] { "Target_Hollows", "SpriteRenderer" }, new[] { "ChaDialog", "ChaDialog" },
                new[] { "HelpButton", "HelpButton" }, new[] { "帮助弹出框", "HelpFrame" }, new[] { "TextItem", "TxtItem" },
                new[] { "ItemWithName", "ItemWithName" }, new[] { "ItemInWare", "ItemInWare" }, new[] { "EqpInWare", "SuperDrag" },
                new[] { "emptyItem", "Image" }, new[] { "emptyHero", "Image" }, new[] { "ItemGoWithInfrom", "ItemGoWithInfrom" },
                new[] { "EqpInform", "EqpInform" }, new[] { "eqp_title", "EqpInformPart_Title" }, new[] { "装备属性对", "EqpInformPart_Affix" },
                new[] { "套装title", "SuitTitle" }, new[] { "套件", "Text" }, new[] { "售价", "EqpInformPart_Sell" },
                new[] { "race", "RacePair" }, new[] { "propertyPair", "PropertyPair" }, new[] { "pharmacy", "Pharmacy" },
                new[] { "pharmacyInBar", "Pharmacy" }, new[] { "Home_PerHero", "Home_PerHero" }, new[] { "Per_Board", "Home_PerBoard" },
                new[] { "Per_Task", "Home_PerTask" }, new[] { "star", "Image" }, new[] { "MonsterDeath", "DeathEffect" },
                new[] { "黄色法阵", "SpriteRenderer" }, new[] { "位置标记", "SpriteRenderer" }, new[] { "边框特效", "SpriteRenderer" },
                new[] { "装备边框特效", "SpriteRenderer" }, new[] { "装备边框特效2", "SpriteRenderer" }, new[] { "刀光1", "SpriteRenderer" },
                new[] { "哭", "SpriteRenderer" }, new[] { "汗", "SpriteRenderer" },
            };
            foreach (var row in rows)
            {
                // A string[] converts to the object[] that MemberData needs, and its two strings
                // become the name and component arguments.
                yield return row;
            }
        }

        [Theory]
        [MemberData(nameof(Prefabs))]
        public void EachPrefabLoadsWithItsComponentAndItsReferencesBound(string name, string component)
        {
            Game.Ready();
            // made under an inactive holder, so a view the game would Init never wakes half-made
            var holder = new GameObject("holder");
            holder.SetActive(false);
            var prefab = SuperResource.GetObject(name);
            var go = Object.Instantiate(prefab, holder.transform);
            // Only the root's components are searched, so the named component must sit on the
            // prefab's top object and not on a child.
            var main = go.GetComponents<Component>();
            Assert.Contains(main, c => c.GetType().Name == component);
            // Every object reference a component holds points into the copy, never at the prefab.
            foreach (var c in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // GetFields with no flags lists only public fields, so private serialized fields
                // are not checked.
                foreach (var f in c.GetType().GetFields())
                {
                    var value = f.GetValue(c) as Object;
                    // Only Component references are checked. A MonoBehaviour reference that
                    // Unity's overload reports as null (missing or destroyed) is skipped, because
                    // reading its transform would throw.
                    if (value is Component && !(value is MonoBehaviour && value == null))
                    {
                        // The failure message names the prefab and the field, for example
                        // "Hero.hpBar".
                        Assert.True(((Component)value).transform.IsChildOf(go.transform), name + "." + f.Name);
                    }
                }
            }
            // Unity's != tells the copy apart from the loaded asset.
            Assert.True(prefab != go);
            // Destroying the holder removes the copy with it, at once rather than at the end of
            // the frame.
            Object.DestroyImmediate(holder);
        }
    }
}
