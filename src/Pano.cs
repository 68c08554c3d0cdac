/*
 * Turns a panorama object with the phone's gyroscope. Start enables the gyro when supported, then
 * parents goPano under the main camera at zero local position and rotation, or disables this
 * component when goPano is unset. Each LateUpdate adds the gyro rotation rate to a stored angle,
 * clamps it, and applies it locally; ResetPano clears that angle.
 */
using UnityEngine;
using DG.Tweening;

public class Pano : Singleton<Pano>
{
    public Transform goPano;
    Gyroscope myGyro;//定义重力感应
    Vector3 rot = Vector3.zero;

    float xLimit = 10;
    float yLimit = 25;

    // Use this for initialization
    void Start()
    {

        myGyro = Input.gyro;

        // 设置重力感应支持
        if (SystemInfo.supportsGyroscope)
        {
            myGyro.enabled = true;
            // updateInterval is only set when enabling took effect.
            if (myGyro.enabled)
            {
                myGyro.updateInterval = 0.01f;
            }
            else
            {

            }

        }
        else
        {
            Debug.LogError("not support gyro");
        }
        if (goPano == null)
        {
            enabled = false;
            return;
        }
        goPano.parent = Camera.main.transform;
        goPano.localPosition = Vector3.zero;
        goPano.localEulerAngles = Vector3.zero;


    }
    public void ResetPano()
    {
        rot = Vector3.zero;
        if (goPano != null)
        {
            goPano.localPosition = Vector3.zero;
            goPano.localEulerAngles = Vector3.zero;
        }
    }
    void LateUpdate()
    {
        if (goPano != null)
        {
            // x is held within ±10 and y within ±25 degrees; z is always zero, so the view never
            // rolls.
            rot.x = Mathf.Clamp(rot.x + myGyro.rotationRate.x, -xLimit, xLimit);
            rot.y = Mathf.Clamp(rot.y + myGyro.rotationRate.y, -yLimit, yLimit);
            rot.z = 0;
            goPano.localEulerAngles = rot;
        }

    }
}
