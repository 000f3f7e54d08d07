/*
 * Shows how many rounds remain until the room's next reinforcement. It reads the round list from
 * the room config and the current round from RoundCounter each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReinforceNotice : SingleGameObject<ReinforceNotice>
{
    public Text text;
    RoomConfig rc;
    bool noRein = false;

    protected override void Init()
    {

    }

    // Use this for initialization
    void Start()
    {
        text.text = string.Empty;
        rc = Stage.roomContainer.config;
        noRein = rc.round_rein == null;
    }

    // Update is called once per frame
    void Update()
    {
        if (noRein)
        {
            return;
        }

        int next = 0;
        if (rc.round_rein != null)
        {
            // Takes the first entry, in list order, above the current round: with 3 and 6 at round
            // 4 it picks 6 and shows 2.
            foreach (var it in rc.round_rein)
            {
                if (it > RoundCounter.Instance.counter)
                {
                    next = it;
                    break;
                }
            }
        }
        if (next == 0)
        {
            text.text = string.Empty;
        }
        else
        {
            text.text = LanguageConfig.GetContent("text_增援").Replace("<n>", (next - RoundCounter.Instance.counter).ToString());
        }
    }
}
