/*
 * Potion config row: localized name and description, icon and effect names, sell price, a max
 * count, a role and one float argument.
 */
using LitJson;
using UnityEngine;

[ConfigInfo("/config_Pharmacy")]
public  class PharmacyConfig : ConfigDataBase { 
    public LanguageConfig name { get; set; }
     public LanguageConfig des { get; set; }

    public string icon { get; set; }
    public string effect { get; set; }
    public int sell { get; set; }
    public int max { get; set; }
    public PharmacyRole role { get; set; }

    public float arg_float { get; set; }
}
