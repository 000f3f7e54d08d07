/*
 * Shows a pulsing overlay of grid masks and a growing spread sprite around this object, fading it
 * in when a range is shown and out when stopped. Pervasion clears old masks, clones new ones at
 * alpha 0 and sets state 1. Update then advances the fade state, reads the distance fade set up by
 * SetReferObj, moves the breathing alpha and spread size, and writes their product into every
 * mask's alpha each frame. Stop starts the fade out, after which ClearMask destroys the masks. A
 * static list gives each live instance a distinct sorting order for its sprite masks.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarryMasker : MonoBehaviour
{
    /// <summary>
    /// Masks from the latest Pervasion; ClearMask destroys and empties them.
    /// </summary>
    private readonly List<SpriteRenderer> maskList = new List<SpriteRenderer>();

    public GameObject spread;
    public GameObject maskRed;
    public GameObject maskGreen;

    private Transform referObj;
    private Vector2 disArg;
    private const float FateSpeed = 10;
    private const float BreatheSpeed = 0.05f;
    private const float SpreadSpeed = 2;
    private float w_mask;
    private float h_mask;
    private bool deltaPlus = true;
    private float deltaSize;
    private SpriteRenderer spreadRender;
    private float spreadAlpha;
    private int radius;
    private Vector2 maskAlphaRange;
    private float maskDeltaAlpha;
    private float alphaFate;
    private float alphaDis;
    /// <summary>
    /// 0 idle, 1 fading in, 2 fully shown, 3 fading out, 4 clear at once; Pervasion and Stop set
    /// it, Update advances it.
    /// </summary>
    private byte state;
    public bool spreadAnim = true;
    private int sortingOrder;
    /// <summary>
    /// Sorting orders claimed by live instances, shared by all instances.
    /// </summary>
    private static readonly List<int> orderIndexList = new List<int>();

    private void Awake()
    {
        // The templates stay inactive; only the clones made by CreatMask are shown.
        maskRed.SetActive(false);
        spread.SetActive(false);
        SpriteRenderer red = maskRed.GetComponent<SpriteRenderer>();
        // Breathing alpha swings between 80% and 100% of the red template's alpha, e.g. alpha 0.5
        // gives 0.4 to 0.5.
        maskAlphaRange = new Vector2(red.color.a * 0.8f, red.color.a);
        maskDeltaAlpha = maskAlphaRange.x;

        spreadRender = spread.GetComponent<SpriteRenderer>();
        spreadAlpha = spreadRender.color.a;

        // One grid cell in world units, used by GetPos to place masks at local offsets.
        w_mask = red.sprite.bounds.size.x * red.transform.localScale.x;
        h_mask = red.sprite.bounds.size.y * red.transform.localScale.y;
        SetOrderLayer();
    }

    private void OnDestroy()
    {
        // Frees the claimed order for later instances.
        orderIndexList.Remove(sortingOrder);
    }

    private void Update()
    {
        if (state == 1)
        {
            // With FateSpeed 10, the fade reaches 1 after about 0.1 of SuperTimer time.
            alphaFate += FateSpeed * SuperTimer.DeltaTime;
            if (alphaFate > 1)
            {
                alphaFate = 1;
                state = 2;
            }
        }
        else if (state == 2)
        {
            alphaFate = 1;
        }
        else if (state == 3)
        {
            alphaFate -= FateSpeed * SuperTimer.DeltaTime;
            if (alphaFate < 0)
            {
                alphaFate = 0;
                state = 0;
                ClearMask();
            }
        }
        else if (state == 4)
        {
            alphaFate = 0;
            state = 0;
            ClearMask();
        }
        // Returns early only when idle and the previous distance factor was 0; otherwise alphas
        // are still written every frame.
        if (alphaDis == 0 && state == 0)
            return;

        alphaDis = CountAlphaDis();
        if (spreadAnim)
        {
            deltaSize += SpreadSpeed * SuperTimer.DeltaTime;
            spreadRender.size = new Vector2(deltaSize, deltaSize);
            // The spread restarts at 0 once past (radius + 1) * 2, e.g. radius 3 wraps after size
            // 8.
            if (deltaSize > (radius + 1) * 2)
            {
                deltaSize = 0;
            }
        }
        else
        {
            spreadRender.size = Vector2.zero;
        }

        // Alpha ping-pongs between the range ends at BreatheSpeed per unit of time.
        if (deltaPlus == true)
        {
            maskDeltaAlpha += BreatheSpeed * SuperTimer.DeltaTime;
            if (maskDeltaAlpha > maskAlphaRange.y)
            {
                maskDeltaAlpha = maskAlphaRange.y;
                deltaPlus = false;
            }
        }
        else
        {
            maskDeltaAlpha -= BreatheSpeed * SuperTimer.DeltaTime;
            if (maskDeltaAlpha < maskAlphaRange.x)
            {
                maskDeltaAlpha = maskAlphaRange.x;
                deltaPlus = true;
            }
        }
        foreach (var item in maskList)
        {
            // Final alpha is breathe × fade × distance, so any factor at 0 hides the mask.
            item.color = SuperTool.SetVectorW(item.color, maskDeltaAlpha * alphaFate * alphaDis);
        }
        spreadRender.color = SuperTool.SetVectorW(spreadRender.color, spreadAlpha * alphaFate * alphaDis);
    }

    public void SetReferObj(Transform refer, float minDis, float maxDis)
    {
        referObj = refer;
        disArg.x = minDis;
        disArg.y = maxDis;
    }

    /// <summary>
    /// Fills a diamond of cells with |x| + |y| ≤ stepCount in local space around this object;
    /// stepCount 1 gives 5 masks, stepCount 2 gives 13.
    /// </summary>
    public void Pervasion(int stepCount)
    {
        ClearMask();
        state = 1;
        alphaFate = 0;
        deltaSize = 0;
        spread.SetActive(true);
        radius = stepCount;
        for (int x = -stepCount; x <= stepCount; x++)
        {
            int top = stepCount - Mathf.Abs(x);
            for (int y = 0; y <= top; y++)
            {
                // Row y = 0 is added once so the centre line is not doubled.
                if (y == 0)
                    CreatAndAdd(x, y);
                else
                {
                    CreatAndAdd(x, y);
                    CreatAndAdd(x, -y);
                }
            }
        }
    }

    /// <summary>
    /// Returns the grids reachable from start within stepCount, plus those covered by carry from
    /// any reachable grid; the spread radius grows by carry[1]. Reachable grids that are empty with
    /// nothing on them get green masks; added grids get red masks when nothing is on them or they
    /// hold a character of a camp other than cha's.
    /// </summary>
    public List<MapGrid> Pervasion(int stepCount, int[] carry, AStarNode start, ICharacter cha)
    {
        ClearMask();
        state = 1;
        alphaFate = 0;
        deltaSize = 0;
        spread.SetActive(true);
        radius = stepCount + carry[1];

        List<MapGrid> list = new List<MapGrid>();

        MapGrid.findPathType = 1;
        var l = AStarManager.GetPathMap(start, stepCount);
        foreach (var item in l)
        {
            MapGrid mp = item.GetComponent<MapGrid>();
            list.Add(mp);
            if (mp.IsEmpty && mp.onto == null)
            {
                Vector2 pos = mp.transform.position;
                maskList.Add(CreatMask(pos, true, "green"));
            }
        }

        foreach (var item in l)
        {
            var ls = item.GetComponent<MapGrid>().GetDistance(carry);
            foreach (var i in ls)
            {
                if (list.Contains(i) == false)
                {
                    list.Add(i);
                    Vector2 pos = i.transform.position;
                    if (i.onto == null)
                    {
                        maskList.Add(CreatMask(pos, true, "red"));
                    }
                    else
                    {
                        ICharacter otherCharacter = i.onto as ICharacter;
                        if (otherCharacter != null && otherCharacter.Camp != cha.Camp)
                        {
                            maskList.Add(CreatMask(pos, true, "red"));
                        }
                    }
                }
            }
        }

        // Grids within carry[0] - 1 of start are dropped from the result, e.g. carry[0] 2 drops
        // distances 0 and 1.
        if (carry[0] > 0)
        {
            int[] extraArea = new int[] { 0, carry[0] - 1 };
            var extra = start.GetComponent<MapGrid>().GetDistance(extraArea);
            for (int i = 0; i < list.Count; i++)
            {
                if (extra.Contains(list[i]))
                    list.RemoveAt(i--);
            };
        }

        return list;
    }

    /// <summary>
    /// imm true clears the masks on the next Update; otherwise they fade out first.
    /// </summary>
    public void Stop(bool imm = false)
    {
        state = imm ? (byte)4 : (byte)3;
    }

    /// <summary>
    /// Distance fade is 1 up to minDis, 0 from maxDis, linear between, since Mathf.Lerp clamps its
    /// factor; e.g. min 2, max 6, distance 4 gives 0.5. Without a reference object it is 1.
    /// </summary>
    private float CountAlphaDis()
    {
        if (referObj == null)
            return 1;
        Vector2 pos1 = transform.position;
        Vector2 pos2 = referObj.position;
        float dis = Vector2.Distance(pos1, pos2);

        float beyondMin = dis - disArg.x;
        float alphaDis = Mathf.Lerp(1, 0, beyondMin / (disArg.y - disArg.x));
        return alphaDis;
    }

    private void CreatAndAdd(int w, int h)
    {
        Vector2 pos = GetPos(w, h);
        maskList.Add(CreatMask(pos));
    }

    private Vector2 GetPos(int offsetX, int offsetY)
    {
        Vector2 pos = new Vector2()
        {
            x = offsetX * w_mask,
            y = offsetY * h_mask,
        };
        return pos;
    }

    /// <summary>
    /// Any color other than "red" picks the green template; the clone starts at alpha 0 so Update
    /// fades it in, and world selects world or local placement.
    /// </summary>
    private SpriteRenderer CreatMask(Vector2 pos, bool world = false, string color = "red")
    {
        GameObject obj = Instantiate(color == "red" ? maskRed : maskGreen);
        SuperTool.SetParentAndZero(transform, obj.transform);
        if (world)
        {
            obj.transform.position = SuperTool.SetVector(obj.transform.position, pos.x, pos.y);
        }
        else
        {
            obj.transform.localPosition = SuperTool.SetVector(obj.transform.localPosition, pos.x, pos.y);
        }
        obj.SetActive(true);
        SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
        sr.color = SuperTool.SetVectorW(sr.color, 0);
        return sr;
    }

    private void ClearMask()
    {
        foreach (var item in maskList)
        {
            if (item == null)
                break;
            Destroy(item.gameObject);
        }
        maskList.Clear();
    }

    /// <summary>
    /// Claims the first free value of 0, 2, 4, ..., e.g. with 0 and 2 taken it gets 4; the sprite
    /// masks then cover orders n to n + 1.
    /// </summary>
    private void SetOrderLayer()
    {
        while (true)
        {
            if (orderIndexList.Contains(sortingOrder) == false)
            {
                orderIndexList.Add(sortingOrder);
                break;
            }
            else
            {
                sortingOrder += 2;
            }
        }
        SetMaskLayer(maskRed.GetComponent<SpriteMask>());
        SetMaskLayer(maskGreen.GetComponent<SpriteMask>());
    }

    private void SetMaskLayer(SpriteMask sm)
    {
        sm.frontSortingOrder = sortingOrder + 1;
        sm.backSortingOrder = sortingOrder;
        spreadRender.sortingOrder = sortingOrder;
    }
}
