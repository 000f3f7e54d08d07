/*
 * Represents one equipment item. Creat builds and saves new data and registers the item with
 * DataWare; Load rebuilds an item from saved data. Both run Init, which rolls base property
 * values, picks affixes once, and sorts them into flat, percentage and text lists. Rolls are
 * stored in saver.randoms and replayed in order, so loading the same save reproduces the same
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Equip
{
    public Eqp_Saver saver;
    public EquipConfig config;
    public HeroData user;

    public Property template_property = new Property();
    public Property affix_propertyPercent = new Property();
    public Property affix_property = new Property();
    public List<string> affix_des = new List<string>();

    private int usingRadomIndex = 0;

    /// <summary>
    /// Private, so items come only from Creat or Load.
    /// </summary>
    Equip()
    {

    }

    public static Equip Creat(EquipConfig config, int level, int quality)
    {
        Equip eqp = new Equip();
        eqp.config = config;
        eqp.saver = new Eqp_Saver();
        eqp.saver.configKey = config.key;
        eqp.saver.level = level;
        eqp.saver.quality = quality;

        eqp.Init();

        eqp.saver.Save();

        DataWare.AddEqp(eqp);

        return eqp;
    }


    public static Equip Load(Eqp_Saver saver, HeroData user = null)
    {
        Equip eqp = new Equip();
        eqp.saver = saver;
        eqp.user = user;
        eqp.config = ConfigDataBase.GetData<EquipConfig>(eqp.saver.configKey);

        eqp.Init();
        
        return eqp;
    }

    public void DestroySelf()
    {
        saver.DeleteSelf();
    }

    void Init()
    {
        EquipPropertyConfig config = ConfigDataBase.GetData<EquipPropertyConfig>(saver.level);

        for (int index = 0; index < this.config.property_proportion.Count(); index++)
        {
            if (this.config.property_proportion[index] > 0)
            {
                // The minimum is raised to 1 only when the table value exceeds 1: a table value of
                // 5 with proportion 0.1 gives 0.5, raised to 1.
                float min = config.values[index, 0] * this.config.property_proportion[index];
                if (config.values[index, 0] > 1 && min < 1)
                {
                    min = 1;
                }
                float max = config.values[index, 1] * this.config.property_proportion[index];
                if (config.values[index, 1] > 1 && max < 1)
                {
                    max = 1;
                }

                // The rolled value is raised to at least 1 and then truncated when stored, so 3.8
                // is stored as 3.
                float v = RandomValue(min, max);
                if (v < 1)
                {
                    v = 1;
                }

                template_property[config.propertys[index]] = (int)v;
            }
        }

        // Affixes are drawn only while the save lists none; saved indexes are kept on later loads.
        if (saver.affixIndex.Count <= 0)
        {
            List<int> allIndex = new List<int>();
            for (int i = 0; i < this.config.eqp_affix.Count(); i++)
            {
                allIndex.Add(i);
            }
            // Draws affix_count[quality] distinct indexes and stops early if the pool runs out, so
            // 4 affixes with a count of 6 yield 4.
            for (int i = 0; i < this.config.affix_count[saver.quality]; i++)
            {
                if (allIndex.Count <= 0)
                {
                    break;
                }
                saver.affixIndex.Add(allIndex.RandomPopElement<int>());
            }

            saver.Save();
        }

        foreach (var index in saver.affixIndex)
        {
            // An index past the current affix list stops processing of all remaining indexes.
            if (index >= this.config.eqp_affix.Count())
            {
                break;
            }
            if (this.config.eqp_affix[index] == EqpAffix.P)
            {
                affix_property[this.config.arg_property[index]] += this.config.arg_float[index];
            }
            else if (this.config.eqp_affix[index] == EqpAffix.PC)
            {
                affix_propertyPercent[this.config.arg_property[index]] += this.config.arg_float[index];
            }
            else
            {
                string des = EqpInform.AffixString(this.config.eqp_affix[index], this.config.arg_float[index]);
                affix_des.Add(des);
            }
        }
    }

    /// <summary>
    /// The nth call returns the nth saved roll; past the end of the list, a new roll is drawn,
    /// appended and saved. Calls must therefore happen in the same order on every load, e.g. ran
    /// 0.5 between 2 and 6 gives 4.
    /// </summary>
    float RandomValue(float min, float max)
    {
        float ran;
        if (saver.randoms.Count > usingRadomIndex)
        {
            ran = (float)saver.randoms[usingRadomIndex];
        }
        else
        {            
            ran = UnityEngine.Random.Range(0f, 1f);
            saver.randoms.Add(ran);
            saver.Save();
        }
        usingRadomIndex++;

        return Mathf.Lerp(min, max, ran);
    }
}
