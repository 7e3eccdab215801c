/*
 * Shows or hides every Renderer under this GameObject as Vuforia reports its trackable found or
 * lost, then raises the matching TrackingFound or TrackingLost callback. Start registers the
 * handler with a TrackableBehaviour on the same GameObject, and after that Vuforia calls
 * OnTrackableStateChanged. That method chooses one of two protected virtual methods, which
 * subclasses can extend.
 */
using UnityEngine;
using UnityEngine.Events;
using Vuforia;

public class DefaultTrackableEventHandler : MonoBehaviour,
                                            ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES

    protected TrackableBehaviour mTrackableBehaviour;

    /// <summary>
    /// Raised after the renderers are enabled; a null value is skipped, so listeners are optional.
    /// </summary>
    public UnityAction TrackingFound;
    public UnityAction TrackingLost;


    #endregion // PRIVATE_MEMBER_VARIABLES

    #region UNTIY_MONOBEHAVIOUR_METHODS

    protected virtual void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // Without a TrackableBehaviour on this same GameObject nothing is registered and the
        // handler never receives state changes.
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    #endregion // UNTIY_MONOBEHAVIOUR_METHODS

    #region PUBLIC_METHODS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // Only these three statuses count as found; every other status, including a TRACKED to
        // NOT_FOUND change, falls to OnTrackingLost, so both else branches end the same way.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else if (previousStatus == TrackableBehaviour.Status.TRACKED &&
                 newStatus == TrackableBehaviour.Status.NOT_FOUND)
        {
            OnTrackingLost();
        }
        else
        {
            // For combo of previousStatus=UNKNOWN + newStatus=UNKNOWN|NOT_FOUND
            // Vuforia is starting, but tracking has not been lost or found yet
            // Call OnTrackingLost() to hide the augmentations
            OnTrackingLost();
        }
    }

    #endregion // PUBLIC_METHODS

    #region PRIVATE_METHODS


    protected virtual void OnTrackingFound()
    {
        // Passing true includes inactive children, so renderers under disabled objects are
        // switched as well.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);

            // Enable rendering:
            foreach (Renderer component in rendererComponents)
                component.enabled = true;

        if (TrackingFound != null)
        {
            TrackingFound();
        }
    }





    protected virtual void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);


            // Disable rendering:
            foreach (Renderer component in rendererComponents)
                component.enabled = false;

        if (TrackingLost != null)
        {
            TrackingLost();
        }
    }

    #endregion // PRIVATE_METHODS
}
