/*
 * An item pairs a config with an Item_Save record kept through SaveLocal. Creat builds a new item,
 * rolls its stats, saves it and adds it to DataWare; Load rebuilds an item from a saved key and
 * its config. Only Vitamin items get rolled stats: one row of the config tables is picked at
 * random and each stat is drawn from its min~max range. Rank then scores how good those rolls
 * were.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 道具类，拥有各种函数方法，处理道具的间接属性
/// </summary>
public class Item
{
    #region -- 道具 - 只读变量 --

    public ItemConfig config;
    public Item_Save saver;

    #endregion

    #region -- 道具 - 公开变量 --

    /// <summary>
    /// 装备属性，属性可以看做没有大小比较的Dictionary<GameProperty, float>
    /// 获取装备实际属性必须实例化新的Dictionary<GameProperty, float>再进行求和
    /// </summary>
    public Property property = new Property();

    #endregion

    /// <summary>
    /// Private, so items come only from Creat or Load.
    /// </summary>
    private Item()
    {
    }

    /// <summary>
    /// 当前该道具的品级，0~1，数值越高，品级越高
    /// </summary>
    public float Rank
    {
        // Average position of each rolled value within its range, 0 at the minimum and 1 at the
        // maximum. For example, a roll of 15 in 10~20 gives 5/10 = 0.5. A fixed stat (minimum
        // equal to maximum) is always rolled at its best, so it counts as 1.
        get
        {
            List<double> toMax = new List<double>();
            List<double> fromMin = new List<double>();
            for ( int i = 0; i < config.arg_int_between.Count(saver.randomIndex); i++ )
            {
                toMax.Add(config.arg_int_between[saver.randomIndex, i, 1] - saver.properyDic[config.arg_property[saver.randomIndex, i].ToString()]);
                fromMin.Add(saver.properyDic[config.arg_property[saver.randomIndex, i].ToString()] - config.arg_int_between[saver.randomIndex, i, 0]);
            }
            float total = 0;
            for ( int i = 0; i < toMax.Count; i++ )
            {
                float range = (float)(toMax[i] + fromMin[i]);
                total += range == 0 ? 1 : (float)fromMin[i] / range;
            }

            // If the row has no stats, this is 0f / 0 and yields NaN rather than throwing.
            return total / toMax.Count;
        }
    }

    /// <summary>
    /// 创造道具，默认语句用来调用该方法时的重载
    /// 使用默认值时，可以传入原始的道具数据
    /// </summary>
    /// <param name="config"></param>
    /// <param name="best">是否按照道具模板中最好的赋值给这个道具</param>
    public static Item Creat(ItemConfig config, bool best = false)
    {
        var item = new Item();

        item.config = config;

        item.saver = new Item_Save();
        // configKey is what Load later uses to look the config up again.
        item.saver.configKey = config.key;
        //初始化
        item.Init(best);
        //存储
        item.saver.Save(false);
        //存进角色仓库
        DataWare.AddItem(item);
        //返回
        return item;
    }

    public static Item Load(string key)
    {
        Item_Save saver = SaveLocal.Load<Item_Save>(key,true);
        // A missing record throws LoadException instead of returning null.
        if (saver==null)
        {
            throw new LoadException($"没有读取到key为<{key}>的数据");
        }

        Item item = new Item();
        item.saver = saver;
        item.config= ConfigDataBase.GetData<ItemConfig>(item.saver.configKey,true);

        // Stats come back from the saved table instead of being rolled again. Unlike Creat, Load
        // does not call DataWare.AddItem.
        item.property.DicDouble = item.saver.properyDic;
        return item;
    }
    public void DestroySelf()
    {
        // Only the saved record is deleted here; DataWare is not touched.
        saver.DeleteSelf();
    }

    private void Init(bool best)
    {
        if ( config.type == ItemType.Vitamin )
        {
            //随机数值
            saver.randomIndex = UnityEngine.Random.Range(0, config.arg_property.Count());

            List<int> rolls = new List<int>();
            // Each stat i is drawn from arg_int_between[row, i, 0] to [row, i, 1], and the +1
            // makes the maximum reachable. For example, 10~20 can roll any of 10..20, and best
            // takes 20 outright.
            for ( int i = 0; i < config.arg_int_between.Count(saver.randomIndex); i++ )
            {
                //取随机数值
                int random = best ? config.arg_int_between[saver.randomIndex, i, 1] : UnityEngine.Random.Range(config.arg_int_between[saver.randomIndex, i, 0], config.arg_int_between[saver.randomIndex, i, 1] + 1);
                rolls.Add(random);
            }

            // Rolls are matched to properties by position i, so both tables need the same count in
            // the chosen row.
            for ( int i = 0; i < config.arg_property.Count(saver.randomIndex); i++ )
            {
                //计算进装备的属性
                property[config.arg_property[saver.randomIndex, i]] = rolls[i];
                saver.properyDic = property.DicDouble;
            }
        }
    }

    #region -- 道具存储 --

    /// <summary>
    /// 道具的存储
    /// </summary>

    public class Item_Save:SaveLocal
	{
        /// <summary>
        /// Together with randomIndex, properyDic lets Load and Rank recover the rolled row and its
        /// values; keys are the GameProperty's ToString().
        /// </summary>
        public string configKey;
        public int randomIndex;
        public Dictionary<string, double> properyDic = new Dictionary<string, double>();
    }

	#endregion
}
