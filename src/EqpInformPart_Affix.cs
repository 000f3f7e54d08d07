/*
 * Fills one row of the detail panel. The colour tints the bullet, the suit label and the text. A
 * nonempty follow string is appended as small grey rich text, and a nonzero suitNum swaps the
 * bullet for a suit-count label.
 */
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.UI;

public class EqpInformPart_Affix : MonoBehaviour
{
    public Image point;
    public Text suitNum;
    public Text content;
    public void Init(Color color, string content, string follow = "", int suitNum = 0)
    {
        point.color = color;
        this.suitNum.color = color;
        this.content.color = color;

        int length = content.Length;
        if (!string.IsNullOrEmpty(follow))
        {
            content += "\t  <size=18><color=#8B8B8BFF>" + follow + "</color></size>";
        }

        this.content.text = content;

        if (suitNum == 0)
        {
            this.suitNum.enabled = false;
            point.enabled = true;
        }
        else
        {
            this.suitNum.enabled = true;
            point.enabled = false;
            this.suitNum.text = string.Format("({0}{1})", suitNum, LanguageConfig.GetContent("text_suit"));
        }

        // Length is measured before follow is appended, so only the main text sets the height: 40
        // characters give 40 / 18 = 2 extra lines, so 35 + 60 = 95.
        int lineCount = length / 18;
        int height = 35 + 30 * lineCount;
        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = rect.sizeDelta.SetVectorY(height);
    }
}
