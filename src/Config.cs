/*
 * Holds the scan target enum and a tunable time, default 5, on a singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Config : Singleton<Config>
{
    public enum ArScanTargetType
    {
        /// <summary>
        /// Start is -1 and Null is -2, so YiBiao, KongLv and DiXing take 0, 1 and 2.
        /// </summary>
        Start = -1, YiBiao, KongLv, DiXing,Null=-2
    }
    public float IngroLostTime = 5;

}
