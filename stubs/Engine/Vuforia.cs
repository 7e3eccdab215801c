// Stand-in for the Vuforia marker-tracking SDK and the camera device behind it: no camera is read.
// The host's hooks CameraSees(id) and CameraLoses() on the VuMark manager play what the SDK does
// when the camera finds or loses a VuMark: the targets' status changes, then the callbacks run.
using System;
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
        public enum Status { UNKNOWN, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public string TrackableName = "VuMark";
        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { handlers.Add(handler); }

        internal void ChangeStatus(Status status)
        {
            Status previous = CurrentStatus;
            CurrentStatus = status;
            foreach (ITrackableEventHandler h in handlers.ToList())
            {
                try { h.OnTrackableStateChanged(previous, status); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }
    }

    public enum InstanceIdType { BYTES, STRING, NUMERIC }

    public class InstanceId
    {
        public InstanceIdType DataType { get; internal set; }
        public string StringValue { get; internal set; }
        public string HexStringValue { get; internal set; }
        public ulong NumericValue { get; internal set; }
    }

    public class Image
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }

        public void CopyToTexture(Texture2D texture) { }
    }

    public class VuMarkTarget
    {
        public InstanceId InstanceId { get; internal set; }

        /// <summary>The camera's picture of the marker; none is taken here.</summary>
        public Image InstanceImage { get { return null; } }
    }

    public class VuMarkManager
    {
        readonly List<Action<VuMarkTarget>> detected = new List<Action<VuMarkTarget>>();
        readonly List<Action<VuMarkTarget>> lost = new List<Action<VuMarkTarget>>();
        VuMarkTarget seen;

        public void RegisterVuMarkDetectedCallback(Action<VuMarkTarget> callback) { detected.Add(callback); }
        public void UnregisterVuMarkDetectedCallback(Action<VuMarkTarget> callback) { detected.Remove(callback); }
        public void RegisterVuMarkLostCallback(Action<VuMarkTarget> callback) { lost.Add(callback); }
        public void UnregisterVuMarkLostCallback(Action<VuMarkTarget> callback) { lost.Remove(callback); }

        /// <summary>The host's hook: the camera sees the VuMark whose string id is given.</summary>
        public void CameraSees(string id)
        {
            seen = new VuMarkTarget { InstanceId = new InstanceId { DataType = InstanceIdType.STRING, StringValue = id } };
            Notify(TrackableBehaviour.Status.TRACKED, detected);
        }

        /// <summary>The host's hook: the camera loses the VuMark it saw last.</summary>
        public void CameraLoses()
        {
            if (seen != null) Notify(TrackableBehaviour.Status.NOT_FOUND, lost);
        }

        void Notify(TrackableBehaviour.Status status, List<Action<VuMarkTarget>> callbacks)
        {
            foreach (TrackableBehaviour t in UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>()) t.ChangeStatus(status);
            foreach (Action<VuMarkTarget> callback in callbacks.ToList())
            {
                try { callback(seen); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }
    }

    public class StateManager
    {
        readonly VuMarkManager vuMarkManager = new VuMarkManager();

        public VuMarkManager GetVuMarkManager() { return vuMarkManager; }
    }

    public class TrackerManager
    {
        readonly StateManager stateManager = new StateManager();

        public static TrackerManager Instance { get; } = new TrackerManager();

        public StateManager GetStateManager() { return stateManager; }
    }
}
