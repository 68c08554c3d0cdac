/*
 * Relays Vuforia tracking status changes of the trackable on the same GameObject into two
 * UnityEvents, and keeps the latest tracking flag and loss time. Start registers the component
 * with the TrackableBehaviour; without one, no status changes ever arrive.
 */
using UnityEngine;
using UnityEngine.Events;
using Vuforia;

public class hrTrackableEventHandler : MonoBehaviour,
                                    ITrackableEventHandler
{
    public UnityEvent onTrackingFound;
    public UnityEvent onTrackingLost;
    #region PRIVATE_MEMBER_VARIABLES

    private TrackableBehaviour mTrackableBehaviour;
    private ImageTargetBehaviour _targetBehaviour;
    public bool _isTraceking = false;
    float _lostTimeStamp = 0;
    #endregion // PRIVATE_MEMBER_VARIABLES



    #region UNTIY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }


        _targetBehaviour = GetComponent<ImageTargetBehaviour>();
    }

    #endregion // UNTIY_MONOBEHAVIOUR_METHODS

    #region PUBLIC_METHODS
    public void OnTrackableStateChanged(
                                   TrackableBehaviour.Status previousStatus,
                                   TrackableBehaviour.Status newStatus)
    {
        // previousStatus is ignored, so a change between two found statuses, e.g. DETECTED to
        // TRACKED, invokes onTrackingFound again with no loss in between; every other status
        // counts as lost.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED
            )
        {
            Debug.Log("found:" + mTrackableBehaviour.TrackableName);
            _isTraceking = true;

            if (onTrackingFound!=null)
            {
                onTrackingFound.Invoke();
            }

        }
        else
        {
            Debug.Log("lost:" + mTrackableBehaviour.TrackableName);
            _isTraceking = false;
            // Set only on loss; it stays 0 until the first loss.
            _lostTimeStamp = Time.time;

            if (onTrackingLost!=null)
            {
                onTrackingLost.Invoke();
            }
        }
    }
    #endregion // PUBLIC_METHODS

    public string TrackableName
    {
        get {
            // Needs an ImageTargetBehaviour on the same object, fetched in Start.
            return _targetBehaviour.TrackableName;
        }
    }

    /// <summary>
    /// The public setter lets other code clear the flag, as main does when returning to the start
    /// screen.
    /// </summary>
    public bool IsTraceking { get => _isTraceking; set => _isTraceking = value; }
    public float LostTimeStamp { get => _lostTimeStamp; }
    public ImageTargetBehaviour TargetBehaviour { get => _targetBehaviour; }
}
