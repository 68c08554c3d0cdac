/*
 * Shows or hides everything under a Vuforia target as tracking changes. Start registers this
 * handler with the TrackableBehaviour on the same object. Each status change counts DETECTED or
 * TRACKED as found and anything else as lost, then enables or disables every child renderer,
 * collider and WireframeBehaviour and logs the target name.
 */
using UnityEngine;

namespace Vuforia
{
    public class WireframeTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        private TrackableBehaviour mTrackableBehaviour;

        private void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            // Without a TrackableBehaviour nothing registers and the handlers never run.
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        public void OnTrackableStateChanged(
            TrackableBehaviour.Status previousStatus,
            TrackableBehaviour.Status newStatus)
        {
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED)
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost();
            }
        }

        private void OnTrackingFound()
        {
            // Passing true includes components on inactive children, so they are switched too.
            var rendererComponents = GetComponentsInChildren<Renderer>(true);
            var colliderComponents = GetComponentsInChildren<Collider>(true);
            var wireframeComponents = GetComponentsInChildren<WireframeBehaviour>(true);

            // Enable rendering:
            foreach (var component in rendererComponents)
                component.enabled = true;

            // Enable colliders:
            foreach (var component in colliderComponents)
                component.enabled = true;

            // Enable wireframe:
            foreach (var component in wireframeComponents)
                component.enabled = true;

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
        }


        private void OnTrackingLost()
        {
            // The same three component sets are turned off, so the target and its wireframe vanish
            // and stop taking hits.
            var rendererComponents = GetComponentsInChildren<Renderer>(true);
            var colliderComponents = GetComponentsInChildren<Collider>(true);
            var wireframeComponents = GetComponentsInChildren<WireframeBehaviour>(true);

            // Disable rendering:
            foreach (var component in rendererComponents)
                component.enabled = false;

            // Disable colliders:
            foreach (var component in colliderComponents)
                component.enabled = false;

            // Disable wireframe:
            foreach (var component in wireframeComponents)
                component.enabled = false;

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
        }
    }
}
