/*
 * Keeps the dashboard warning icon objects and a display name for each icon key, and shows one
 * icon at a time. Start fills dicNames with fixed text and then uses reflection to collect every
 * public field whose name begins with "icon_" into dicGo and arrGo. showIconInfo hides the flash
 * groups and all icons, then turns on the one requested. UIControl uses dicNames and hideFlash to
 * label the name button and close the info panel, so Start must have run before those lookups.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class IconInfo : Singleton<IconInfo>
{
    public GameObject icon_abs_yellow;
    public GameObject icon_afs_yellow;
    public GameObject icon_airbag_yellow;
    public GameObject icon_AutoHighBeam_green;
    public GameObject icon_battery_red;
    public GameObject icon_brake_red;
    public GameObject icon_brake_yellow;
    public GameObject icon_criticalwarning_red;
    public GameObject icon_cruisecontrol_green;
    public GameObject icon_dynamicstabilityoff_yellow;
    public GameObject icon_dynamicstability_yellow;
    public GameObject icon_eco;
    public GameObject icon_eco2;
    public GameObject icon_engine;
    public GameObject icon_enginetemperature_red;
    public GameObject icon_forwardalert_green;
    public GameObject icon_forwardalert_yellow;
    public GameObject icon_forwardfrog_green;
    public GameObject icon_fuel_yellow;
    public GameObject icon_generalwarning_yellow;
    public GameObject icon_glowplug_yellow;
    public GameObject icon_highbeam_blue;
    public GameObject icon_highdecent;
    public GameObject icon_indicatorright_green;
    public GameObject icon_indicator_green;
    public GameObject icon_landdeparture_red;
    public GameObject icon_parking_red;
    public GameObject icon_rearfrog;
    public GameObject icon_seatbelt;
    public GameObject icon_shift;
    public GameObject icon_SideLights_green;
    public GameObject icon_temperature_yellow;
    public GameObject icon_trailer_green;
    public GameObject icon_tyrepressure_yellow;
    public GameObject icon_lowoil_red;

    /// <summary>
    /// Filled in Start, in the order reflection returns the icon_ fields; it includes nulls for
    /// unassigned fields.
    /// </summary>
    public GameObject[] arrGo;
    /// <summary>
    /// Set in the inspector; hideFlash touches every entry, so each entry must be assigned.
    /// </summary>
    public CanvasGroup[] arrCgFlash;
    /// <summary>
    /// Keyed by field name, so a key here is exactly an icon_ field name.
    /// </summary>
    public Dictionary<string, GameObject> dicGo = new Dictionary<string, GameObject>();

    /// <summary>
    /// Keyed by the same names; UIControl also looks it up by sprite name, so icon sprites must be
    /// named like these keys.
    /// </summary>
    public Dictionary<string, string> dicNames = new Dictionary<string, string>();


    // Use this for initialization
    void Start()
    {

        // Dictionary.Add throws on a repeated key, so Start filling it twice would fail.
        dicNames.Add("icon_abs_yellow", "防抱死制动系统警告灯");
        dicNames.Add("icon_afs_yellow", "自适应前部照明系统警告灯");
        dicNames.Add("icon_airbag_yellow", "安全气囊警告灯");
        dicNames.Add("icon_AutoHighBeam_green", "自动远光灯警告灯");
        dicNames.Add("icon_battery_red", "蓄电池充电警告灯");
        dicNames.Add("icon_brake_red", "制动警告灯");
        dicNames.Add("icon_brake_yellow", "制动警告灯");
        dicNames.Add("icon_criticalwarning_red", "主警告灯");
        dicNames.Add("icon_cruisecontrol_green", "速度控制警告灯");
        dicNames.Add("icon_dynamicstabilityoff_yellow", "动态稳定控制系统关闭警告灯");
        dicNames.Add("icon_dynamicstability_yellow", "动态稳定控制警告灯");
        dicNames.Add("icon_eco", "ECO 停止/启动报警灯");
        dicNames.Add("icon_eco2", "ECO 停止/启动报警灯");
        dicNames.Add("icon_engine", "故障指示灯");
        dicNames.Add("icon_enginetemperature_red", "发动机温度警告灯");
        dicNames.Add("icon_forwardalert_green", "前向警示警告灯");
        dicNames.Add("icon_forwardalert_yellow", "前向警示警告灯");
        dicNames.Add("icon_forwardfrog_green", "前雾灯警告灯");
        dicNames.Add("icon_fuel_yellow", "燃油油位警告灯");
        dicNames.Add("icon_generalwarning_yellow", "辅助警告灯");
        dicNames.Add("icon_glowplug_yellow", "电热塞警告灯");
        dicNames.Add("icon_highbeam_blue", "前照灯远光灯警告灯");
        dicNames.Add("icon_highdecent", "陡坡缓降控制报警灯 - 点亮或闪烁");
        dicNames.Add("icon_indicatorright_green", "右转向灯");
        dicNames.Add("icon_indicator_green", "左转向灯");
        dicNames.Add("icon_landdeparture_red", "车道偏离警告灯");
        dicNames.Add("icon_parking_red", " 驻车制动警告灯");
        dicNames.Add("icon_rearfrog", "后雾灯警告灯");
        dicNames.Add("icon_seatbelt", "安全带警告灯");
        dicNames.Add("icon_shift", "换档警告灯");
        dicNames.Add("icon_SideLights_green", "车灯警告灯");
        dicNames.Add("icon_temperature_yellow", "外部温度警告灯");
        dicNames.Add("icon_trailer_green", "拖车警告灯 - 闪烁");
        dicNames.Add("icon_tyrepressure_yellow", "胎压监测系统警告灯");
        dicNames.Add("icon_lowoil_red", "机油压力警告灯");



        List<GameObject> list = new List<GameObject>();
        // GetFields with no arguments returns public fields, and the prefix test below keeps only
        // the icon references, skipping arrGo, arrCgFlash, dicGo and dicNames.
        FieldInfo[] fieldArr = IconInfo.Instance.GetType().GetFields();
        for(int i=0;i< fieldArr.Length;i++)
        {
            string fieldName = fieldArr[i].Name;
            // IndexOf equal to 0 means the name starts with "icon_".
            if (fieldName.IndexOf("icon_")==0)
            {
                // An unassigned field yields null and is still added; showIconInfo and the loop
                // skip null entries.
                GameObject icon =(GameObject)fieldArr[i].GetValue(IconInfo.Instance);
                dicGo.Add(fieldName,icon);
                list.Add(icon);
            }
        }
        arrGo = list.ToArray();
    }

    /// <summary>
    /// Returns true only when the key exists and its object is assigned; otherwise every icon is
    /// left hidden and it returns false.
    /// </summary>
    public bool showIconInfo(string ico)
    {
        hideFlash();
        for(int i = 0; i < arrGo.Length; i++)
        {
            if (arrGo[i])
            {
                arrGo[i].SetActive(false);
            }
        }
        if (dicGo.ContainsKey(ico) && dicGo[ico] != null)
        {
            dicGo[ico].SetActive(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Both deactivates and zeroes alpha, so a later fade in starts from transparent.
    /// </summary>
    public void hideFlash() {
        for(int i = 0; i < arrCgFlash.Length; i++)
        {
            arrCgFlash[i].gameObject.SetActive(false);
            arrCgFlash[i].alpha = 0;
        }
    }

    /// <summary>
    /// Unknown keys give an empty string rather than throwing.
    /// </summary>
    public string getIconName(string ico)
    {
        if (dicNames.ContainsKey(ico))
        {
            return dicNames[ico];
        }
        return string.Empty;
    }
}
