// Stand-in for the Vuforia AR camera SDK: no camera. The start tells the camera what it sees (See/Lose); each
// frame VuforiaBehaviour reports to a target's handlers when its state changes, while the camera and the
// object tracker run and the target's object is active and its behaviour enabled.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NO_POSE,
            LIMITED,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        internal Status status = Status.NO_POSE;

        public string TrackableName { get; set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            handlers.Add(handler);
        }

        internal void Report(Status newStatus)
        {
            var previous = status;
            status = newStatus;
            if (previous != newStatus)
            {
                foreach (var handler in handlers.ToArray())
                {
                    handler.OnTrackableStateChanged(previous, newStatus);
                }
            }
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
    }

    public abstract class WordAbstractBehaviour : TrackableBehaviour
    {
    }

    public class WireframeBehaviour : MonoBehaviour
    {
    }

    public class ObjectTracker
    {
        public bool IsActive { get; private set; }

        public void Start()
        {
            IsActive = true;
        }

        public void Stop()
        {
            IsActive = false;
        }
    }

    public class TrackerManager
    {
        readonly ObjectTracker objectTracker = new ObjectTracker();

        public static TrackerManager Instance { get; internal set; } = new TrackerManager();

        public T GetTracker<T>() where T : class
        {
            return objectTracker as T;
        }
    }

    public static class VuforiaUnity
    {
        // Nothing to resume or pause here: the camera and the tracker say whether targets are tracked.
        public static void OnResume()
        {
        }

        public static void OnPause()
        {
        }
    }

    public class CameraDevice
    {
        public enum FocusMode
        {
            FOCUS_MODE_NORMAL,
            FOCUS_MODE_TRIGGERAUTO,
            FOCUS_MODE_CONTINUOUSAUTO,
            FOCUS_MODE_INFINITY
        }

        // What the camera sees: target names, with the pose where one was given.
        readonly Dictionary<string, Vector3?> inView = new Dictionary<string, Vector3?>();

        public static CameraDevice Instance { get; internal set; } = new CameraDevice();

        /// <summary>The modes this camera takes; all of them unless the start says otherwise.</summary>
        public HashSet<FocusMode> supportedFocusModes = new HashSet<FocusMode>(System.Enum.GetValues<FocusMode>());
        public FocusMode focusMode { get; private set; }
        public bool started { get; private set; }

        public void Start()
        {
            started = true;
        }

        public void Stop()
        {
            started = false;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            if (supportedFocusModes.Contains(mode))
            {
                focusMode = mode;
                return true;
            }
            return false;
        }

        public void See(string targetName, Vector3? pose)
        {
            inView[targetName] = pose;
        }

        public void Lose(string targetName)
        {
            inView.Remove(targetName);
        }

        // A target that can't be tracked now drops to NO_POSE silently, as no frame reports it.
        internal void Track()
        {
            bool tracking = started && TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive;
            foreach (var target in GameObject.all.ToArray().SelectMany(go => go.GetComponents<TrackableBehaviour>()))
            {
                if (!tracking || !target.enabled || !target.gameObject.activeInHierarchy)
                {
                    target.status = TrackableBehaviour.Status.NO_POSE;
                }
                else if (inView.TryGetValue(target.TrackableName, out var pose))
                {
                    target.transform.position = pose ?? target.transform.position;
                    target.Report(TrackableBehaviour.Status.TRACKED);
                }
                else
                {
                    target.Report(TrackableBehaviour.Status.NO_POSE);
                }
            }
        }
    }

    /// <summary>
    /// Sits on the AR camera and runs the tracking each frame; Vuforia's state goes with the scene.
    /// </summary>
    public class VuforiaBehaviour : MonoBehaviour
    {
        void Update()
        {
            CameraDevice.Instance.Track();
        }

        void OnDestroy()
        {
            CameraDevice.Instance = new CameraDevice();
            TrackerManager.Instance = new TrackerManager();
        }
    }
}
