/*
 * Shows a tracked object's child renderers and colliders while Vuforia reports its trackable as
 * visible, and hides them otherwise. Start finds the TrackableBehaviour on the same GameObject and
 * registers this handler with it. Each tracking state change is then sorted into the found path or
 * the lost path. The found path also fires a blinking animation trigger and updates the tracking
 * flags.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class VuMarkEventHandler : MonoBehaviour, ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES

    /// <summary>
    /// Looked up in Start. If the GameObject has none, it stays null and no tracking callbacks are
    /// ever registered.
    /// </summary>
    private TrackableBehaviour mTrackableBehaviour;
    private bool mHasBeenFound;
    /// <summary>
    /// Set true on loss and false on find.
    /// </summary>
    private bool mLostTracking;
    /// <summary>
    /// Reset to zero on every loss.
    /// </summary>
    private float mSecondsSinceLost;

    public GameObject VideoPreFab;
    #endregion // PRIVATE_MEMBER_VARIABLES

    #region MONOBEHAVIOUR_METHODS

    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            // After registration, Vuforia calls OnTrackableStateChanged on this instance each time
            // the tracking status changes.
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    #endregion // MONOBEHAVIOUR_METHODS

    #region PUBLIC_METHODS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // Only these three statuses count as visible. Any other status takes the hide path.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }

    #endregion // PUBLIC_METHODS

    #region PRIVATE_METHODS

    private void OnTrackingFound()
    {
        // Passing true includes inactive children, so components under disabled child objects are
        // switched on too.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);  
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        // Enable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }

            // Enable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = true;
        }

            // Without the includeInactive flag this finds only an Animator on an active object.
            // The trigger name must match a parameter in that Animator's controller.
            Animator localAnimator = GetComponentInChildren<Animator>();
            if (localAnimator != null) {
                localAnimator.SetTrigger("ShowBlinking");
            }


        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");


        mHasBeenFound = true;
        mLostTracking = false;
    }


    private void OnTrackingLost()
    {
        // As on the found path, inactive children are included, so every child renderer and
        // collider is switched off.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");

        mLostTracking = true;
        mSecondsSinceLost = 0;
    }

    void Update()
    {
    }

    #endregion // PRIVATE_METHODS
}
