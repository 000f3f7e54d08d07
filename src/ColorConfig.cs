/*
 * Maps a config key to a stored color string, which is either turned into a Color or wrapped in
 * rich-text color tags.
 */
using LitJson;
using UnityEngine;

[ConfigInfo("/config_Color")]
public class ColorConfig : ConfigDataBase {
    public string value { get; set; }

    public static Color GetColor(string k)
    {
        string value = ConfigDataBase.GetData<ColorConfig>(k).value;
        return SuperTool.CreateColor(value);
    }
    public static string GetColorRichText(string content, string k)
    {
        // The stored value follows a literal "<color=#", so it is written without its own # sign.
        return string.Format("{0}{1}{2}{3}{4}", "<color=#", ConfigDataBase.GetData<ColorConfig>(k).value,
            ">", content, "</color>");
    }
}
