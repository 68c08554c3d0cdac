/*
 * Holds the tracking handler, effect object and scan target type that main reads for each target.
 */
using UnityEngine;
using UnityEngine.Video;

public class hrTrackEff : MonoBehaviour
{
    public hrTrackableEventHandler hrEvent;
    public GameObject goEff;
    public Config.ArScanTargetType type;
    VideoClip video;
    // Use this for initialization
    void Start()
    {

    }
   
}
