/*
 * Builds and runs one room. The constructor sets the monster stat multipliers from the difficulty
 * config and subscribes to death and round-pass messages. Init must come next to store the config
 * and create the root object, then CreatRoom builds the cells. CreatRoom links the A* nodes,
 * places the heroes, picks monster group centres, scatters blocks, dresses the floor, spawns the
 * occupants, and passes a round one frame later. Reinforcement waves, triggered by round number,
 * kill count or the number of monsters left, pass through MonsterReinforce and then MonsterCreat.
 * DestroySelf removes the listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomContainer
{
    /// <summary>
    /// Passed to each monster created and increased once per initial group in CreatOnto.
    /// Reinforcement waves reuse the value left after the last initial group.
    /// </summary>
    private int aiIndex = 0;
    public RoomConfig config;

    public GameObject RoomGameObject { get; private set; }

    public List<MapGrid> heroPos = new List<MapGrid>();
    public List<MapGrid> monsterPos = new List<MapGrid>(); 

    public MapGrid[,] grids;

    public Vector2 roomSize = new Vector2();

    public Vector2 Position
    {
        get
        {
            return RoomGameObject.transform.position;
        }
    }

    public readonly Property monsterMulProperty = new Property();
    public RoomContainer()
    {
        // The row is chosen by matching star_level to the task's task_level.
        DiffCorrConfig diffConfig = ConfigDataBase.GetDataByProperty<DiffCorrConfig>("star_level",Stage.taskConfig.task_level,true);

        monsterMulProperty.Clear();
        // The diff-mode check takes precedence over the diff value. If diff is outside 0 to 2, the
        // multipliers stay cleared. Each loop pairs propertys[i] with index i of the chosen
        // column.
        if (DataWare.CheckDiffMode(Stage.taskConfig))
        {
            for (int i = 0; i < diffConfig.propertys.Count(); i++)
            {
                monsterMulProperty[diffConfig.propertys[i]] = diffConfig.diif_hero[i];
            }
        }
        else if (Stage.taskConfig.diff == 0)
        {
            for (int i = 0; i < diffConfig.propertys.Count(); i++)
            {
                monsterMulProperty[diffConfig.propertys[i]] = diffConfig.diif_0[i];
            }
        }
        else if (Stage.taskConfig.diff == 1)
        {
            for (int i = 0; i < diffConfig.propertys.Count(); i++)
            {
                monsterMulProperty[diffConfig.propertys[i]] = diffConfig.diif_1[i];
            }
        }
        else if (Stage.taskConfig.diff == 2)
        {
            for (int i = 0; i < diffConfig.propertys.Count(); i++)
            {
                monsterMulProperty[diffConfig.propertys[i]] = diffConfig.diif_2[i];
            }
        }

        
        // The listeners are registered with this room as owner, which lets DestroySelf remove them
        // all at once.
        MessengeBulider builder = MessengeBulider.Create(this);
        builder.AddListener<DeadReason>(MSG_Charcter.Die, OnCharacterDie);
        builder.AddListener<int>(MSG_RoundCounter.RoundPass, OnRound);

    }

    public void DestroySelf()
    {
        MessengeBulider.Remove(this);
    }

    /// <summary>
    /// The argument is ignored and the shared RoundCounter is compared instead. The first matching
    /// index i spawns the i-th reinforcement list, so at most one wave is spawned per round.
    /// </summary>
    private void OnRound(int r)
    {
        if (config.round_rein == null)
        {
            return;
        }
        for (int i = 0; i < config.round_rein.Count(); i++)
        {
            if (SingleObject<RoundCounter>.Instance.counter == config.round_rein[i])
            {
                MonsterReinforce(config.round_rein_monster.ToArray(i),true);
                break;
            }
        }
    }

    /// <summary>
    /// Counts deaths of non-summoned monsters since this room was built. Thresholds are matched
    /// with ==, so each one fires once, when the count reaches it.
    /// </summary>
    int deadMonsterCount = 0;
    private void OnCharacterDie(DeadReason dr)
    {
        if (config.kill_round != null)
        {
            Monster mo = dr.who as Monster;
            if (mo != null)
            {
                if (!mo.summoner)
                {
                    deadMonsterCount++;

                    for (int i = 0; i < config.kill_round.Count(); i++)
                    {
                        if (deadMonsterCount == config.kill_round[i])
                        {
                            MonsterReinforce(config.kill_rein_monster.ToArray(i),true);
                            break;
                        }
                    }
                }
            }
        }

        // Counts the living non-summoned monsters and removes dead ones from the shared AllMonster
        // list along the way. A threshold that has fired is set to -1, so it cannot fire again.
        // For example, with {3,1}, a death that leaves 3 monsters spawns wave 0, and a later count
        // of 1 spawns wave 1.
        if (leftMonsterRein != null)
        {
            List<Monster> monsters = new List<Monster>();
            //清理召唤物
            for (int i = 0; i < Monster.AllMonster.Count; ++i)
            {
                if (Monster.AllMonster[i].Dead)
                {
                    // The i-- keeps the scan on the element that shifts into the removed slot.
                    Monster.AllMonster.RemoveAt(i--);
                    continue;
                }
                if (Monster.AllMonster[i].summoner)
                {
                    continue;
                }
                monsters.Add(Monster.AllMonster[i]);
            }
           
            for (int j = 0; j < leftMonsterRein.Count; j++)
            {
                
                if (monsters.Count == leftMonsterRein[j])
                {
                    MonsterReinforce(config.left_monster_rein.ToArray(j), true);
                    leftMonsterRein[j] = -1;
                    break;
                }               
            }
        }
    }

    /// <summary>
    /// Candidate cells are those with no block, no occupant and no Organs. Each group takes a
    /// random centre and removes every candidate within monster_group_spacing of it, inclusive.
    /// When candidates run out, the remaining groups are dropped, and gmPoints[i] stays paired with
    /// groups[i].
    /// </summary>
    private void MonsterReinforce(MonsterGroupConfig[] groups, bool rein)
    {
        List<MapGrid> empty = new List<MapGrid>();

        for (int i = 0; i < grids.GetLength(0); i++)
        {
            for (int j = 0; j < grids.GetLength(1); j++)
            {
                if (!grids[i, j].IsEmpty)
                {
                    continue;
                }
                if (grids[i, j].onto != null)
                {
                    continue;
                }
                if (grids[i, j].Organs != null)
                {
                    continue;
                }
                empty.Add(grids[i, j]);
            }
        }

        List<MapGrid> gmPoints = new List<MapGrid>();

        foreach (var item in groups)
        {
            if (empty.Count <= 0)
            {
                break;
            }

            MapGrid mp = empty.RandomPopElement();
            gmPoints.Add(mp);
            for (int i = 0; i < empty.Count; i++)
            {
                if (MapGrid.Distance(mp, empty[i]) <= config.monster_group_spacing)
                {
                    empty.RemoveAt(i--);
                }
            }
        }

        for (int i = 0; i < gmPoints.Count; i++)
        {
            MonsterCreat(groups[i],gmPoints[i], rein);
        }
    }

    /// <summary>
    /// Fill order: the first cell of the clipped 3x3 around the centre (the lowest row and column),
    /// then the rest of the 3x3 at random, then the ring exactly 2 away at random. Blocked or
    /// occupied cells are skipped, and i-- retries the same monster on the next cell. If the queue
    /// empties, the group is only partly placed.
    /// </summary>
    private void MonsterCreat(MonsterGroupConfig group, MapGrid center, bool rein)
    {
        List<MonsterConfig> allMonster = group.GetMonsters();

        if (allMonster.Count > 9)
        {
            throw new System.ArgumentException("每一组怪物数量不超过9");
        }

        List<MapGrid> empty = GetNear(center, 1);
        Queue<MapGrid> queEmpty = new Queue<MapGrid>();

        queEmpty.Enqueue(empty[0]);
        empty.RemoveAt(0);

        while (empty.Count > 0)
        {
            queEmpty.Enqueue(empty.RandomPopElement());
        }

        List<MapGrid> groundRing = GetNear(center, new int[] { 2, 2 });
        while (groundRing.Count > 0)
        {
            queEmpty.Enqueue(groundRing.RandomPopElement());
        }

        for (int i = 0; i < allMonster.Count; i++)
        {
            if (queEmpty.Count <= 0)
            {
                break;
            }
            MapGrid next = queEmpty.Dequeue();
            if (!next.IsEmpty || next.onto != null)
            {
                i--;
                continue;
            }

            GameObject monserGo = SuperResource.GetInstance("Monster");
            monserGo.name = allMonster[i].m_name.ToString();
            Monster monster = monserGo.GetComponent<Monster>();
            // Unity's integer Random.Range excludes its maximum, so the +1 makes enemy_lv[1]
            // reachable. For example, {3,5} yields 3, 4 or 5.
            monster.Init(allMonster[i], UnityEngine.Random.Range(Stage.taskConfig.enemy_lv[0], Stage.taskConfig.enemy_lv[1] + 1), aiIndex, Camp.Monster,null, monsterMulProperty);
            monster.BlowGrid = next;
            monster.RecoveryPostion();

            if (rein)
            {
                monster.ai.ForceWake();
            }

            // A reinforcement landing on a shown cell stays hidden for 0.5 s, and a spawn effect
            // is parented to it.
            if (next.Mode == Grid_Mode.Show&&rein)
            {
                monserGo.SetActive(false);
                SuperTimer.SetTimer(0.5f, (o) =>
                {
                    monserGo.SetActive(true);
                });
                GameObject sp = SuperResource.GetInstance("黄色法阵");
               SuperTool.SetParentAndZero(monster.transform, sp.transform);
            }

        }
    }

    /// <summary>
    /// roomSize.x uses the column count size[1] and roomSize.y uses the row count size[0].
    /// left_monster_count is copied into a list because OnCharacterDie overwrites its entries.
    /// </summary>
    public GameObject Init(RoomConfig config)
    {
        this.config = config;

        RoomGameObject = new GameObject("Room_" + config.key);
        roomSize.x = config.size[1] * SingleGameObject<Stage>.Instance.standardWidth;
        roomSize.y = config.size[0] * SingleGameObject<Stage>.Instance.standardHeight;
        if (config.left_monster_count != null)
        {
            leftMonsterRein = config.left_monster_count.ToList();
        }
        return RoomGameObject;
    }

    List<int> leftMonsterRein;

    /// <summary>
    /// Cell [i,j] sits at ((j+0.5)*width, (i+0.5)*height) with z 0.1*i. Each node is linked both
    /// ways to its left and up neighbours, which gives a 4-neighbour graph.
    /// </summary>
    public void CreatRoom(List<Hero> heros)
    {
        grids = new MapGrid[config.size[0], config.size[1]];
        List<MapGrid> empty = new List<MapGrid>();
        float rowZ = 0;
        for (int i = 0; i < grids.GetLength(0); i++)
        {
            for (int j = 0; j < grids.GetLength(1); j++)
            {
                GameObject gridsGo = SuperResource.GetInstance("Grid");
                gridsGo.transform.SetParent(RoomGameObject.transform);
                Vector3 pos = new Vector3((SingleGameObject<Stage>.Instance.standardWidth * j) + (SingleGameObject<Stage>.Instance.standardWidth / 2),
                    (SingleGameObject<Stage>.Instance.standardHeight * i) + (SingleGameObject<Stage>.Instance.standardHeight / 2),
                    rowZ
                    );
                gridsGo.transform.localPosition = pos;
                gridsGo.name = string.Format("Grid:[{0},{1}]", i, j);
                grids[i, j] = gridsGo.GetComponent<MapGrid>();
                grids[i, j].row = i;
                grids[i, j].col = j;
                grids[i, j].blowRoom = this;
                if (j > 0)
                {
                    MapGrid left = grids[i, j - 1];
                    grids[i, j].node.linkNode.Add(left.node);
                    left.node.linkNode.Add(grids[i, j].node);
                }
                if (i > 0)
                {
                    MapGrid up = grids[i - 1, j];
                    grids[i, j].node.linkNode.Add(up.node);
                    up.node.linkNode.Add(grids[i, j].node);
                }
                empty.Add(grids[i, j]);
            }
            rowZ += 0.1f;
        }

        //指定英雄位置(第一行中间)
        int startCol = grids.GetLength(1) / 2 - heros.Count / 2;

        for (int i = 0; i < heros.Count; i++)
        {
            heroPos.Add(grids[0, startCol++]);
        }

        foreach (var item in heroPos)
        {
            empty.Remove(item);
        }

        //随机生成怪物位置

        MapGrid heroPoint = grids[0, grids.GetLength(1) / 2];
        // Cells within monster_to_hero_spacing (Manhattan, inclusive) of the middle of row 0
        // cannot hold a monster centre.
        List<MapGrid> canCreatMonster = new List<MapGrid>(empty);
        
        for (int i = 0; i < canCreatMonster.Count; i++)
        {
            if (MapGrid.Distance(heroPoint, canCreatMonster[i])<= config.monster_to_hero_spacing)
            {
                canCreatMonster.RemoveAt(i--);
            }
        }

        // Centres are picked like reinforcement centres. CreatOnto pairs monsterPos[i] with
        // monster_groups[i], so groups without a centre are skipped.
        for (int i = 0; i < config.monster_groups.Count(); i++)
        {
            if(canCreatMonster.Count <= 0)
            {
                break;
            }

            MapGrid mp = canCreatMonster.RandomPopElement();
            monsterPos.Add(mp);
            for (int j = 0; j < canCreatMonster.Count; j++)
            {
                if (MapGrid.Distance(mp, canCreatMonster[j]) <= config.monster_group_spacing)
                {
                    canCreatMonster.RemoveAt(j--);
                }
            }
        }

        // The block count is drawn inclusively from block_count. Each block removes its whole 3x3
        // neighbourhood from empty, so no two blocks touch, even diagonally.
        for (int count = UnityEngine.Random.Range(config.block_count[0], config.block_count[1] + 1), i = 0; i < count; i++)
        {
            if (empty.Count <= 0)
            {
                break;
            }

            MapGrid next = empty.RandomPopElement();
            GameObject sp = SuperResource.GetInstance(config.blocks.ToArray().RandomElement());
            next.SetSprite(sp);
            next.IsEmpty = false;
            List<MapGrid> near = GetNear(next, 1);
            foreach (var item in near)
            {
                if (empty.Contains(item))
                {
                    empty.Remove(item);
                }
            }
        }

        // Every unblocked cell gets a random floor sprite, and SetSprite leaves it hidden.
        foreach (var item in grids)
        {
            if (item.IsEmpty)
            {
                GameObject sp = SuperResource.GetInstance(config.emptys.ToArray().RandomElement());
                item.SetSprite(sp);
            }
        }
        CreatOnto(heros);
        // RoundPass runs one frame later through the coroutine rather than straight away.
        SuperTimer.CoroutineStart(WaitRound(), this);
    }

    IEnumerator WaitRound()
    {
        yield return SuperTimer.WaitFrame(1);
        SingleObject<RoundManager>.Instance.RoundPass(null);
    }

    private void CreatOnto(List<Hero> heros)
    {
        for (int i = 0; i < heros.Count; i++)
        {
            heros[i].BlowGrid = heroPos[i];
            heros[i].RecoveryPostion(1);
        }

        for (int i = 0; i < monsterPos.Count; i++)
        {
            MonsterCreat(config.monster_groups[i], monsterPos[i], false);
            aiIndex++;
        }
    }

    /// <summary>
    /// Returns null for any out-of-range row or column instead of throwing.
    /// </summary>
    public MapGrid GetGridByIndex(int row,int col)
    {
        if (row < 0 || row >= grids.GetLength(0))
        {
            return null;
        }

        if (col < 0 || col >= grids.GetLength(1))
        {
            return null;
        }

        return grids[row, col];
    }

    /// <summary>
    /// Returns the square of side 2*radius+1 including the centre, clipped to the grid, in order of
    /// rows and then columns starting from the lowest indices.
    /// </summary>
    public List<MapGrid> GetNear(MapGrid center,int radius)
    {
            List<MapGrid> result = new List<MapGrid>();
            for (int i = center.row - radius; i <= center.row + radius; i++)
            {
                if (i < 0 || i >= grids.GetLength(0)) { continue; }
                for (int j = center.col - radius; j <= center.col + radius; j++)
                {
                    if (j < 0 || j >= grids.GetLength(1)) { continue; }
                    MapGrid temp = GetGridByIndex(i, j);
                    if (temp != null)
                    {
                        result.Add(temp);
                    }
                }
            }
        return result;
    }

    /// <summary>
    /// radius[1] is the outer half-width. Cells strictly within radius[0]-1 of the centre on both
    /// axes are excluded. For example, {2,2} in open space gives the 5x5 minus the inner 3x3, which
    /// is 16 cells.
    /// </summary>
    public List<MapGrid> GetNear(MapGrid center, int[] radius)
    {
        List<MapGrid> result = new List<MapGrid>();
        for (int i = center.row - radius[1]; i <= center.row + radius[1]; i++)
        {
            if (i < 0 || i >= grids.GetLength(0)) { continue; }
            for (int j = center.col - radius[1]; j <= center.col + radius[1]; j++)
            {
                if (j < 0 || j >= grids.GetLength(1)) { continue; }
                if (i > center.row - radius[0] && i < center.row + radius[0] && j > center.col - radius[0] && j < center.col + radius[0]) continue;
                MapGrid temp = GetGridByIndex(i, j);
                if (temp != null)
                {
                    result.Add(temp);
                }
            }
        }
        return result;
    }


}
