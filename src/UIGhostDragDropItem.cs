/*
 * A drag-drop item that always drags a clone. The dragged copy hides its normal visual and shows
 * the ghost, and clone, start and release events are relayed to an optional IGhostCallback set
 * through Setup.
 */
using UnityEngine;

public class UIGhostDragDropItem : UIDragDropItem {
    [SerializeField] private GameObject ghost;
    [SerializeField] private GameObject normal;

    private IGhostCallback callback;

    private void OnValidate() {
        // Keeps cloneOnDrag on in the editor as well as in Awake at runtime, so dragging always
        // works on a copy.
        cloneOnDrag = true;
    }

    protected override void Awake() {
        base.Awake();
        cloneOnDrag = true;
        ghost.SetActive(false);
    }

    public void Setup(IGhostCallback callback) {
        this.callback = callback;
    }

    protected override void OnClone(GameObject original) {
        if (callback != null) { callback.OnClone(original); }
    }

    protected override void OnDragDropStart() {
        base.OnDragDropStart();
        if (normal) { normal.SetActive(false); }
        ghost.SetActive(true);
        if (callback != null) { callback.OnDragDropStart(); }
    }

    protected override void OnDragDropRelease(GameObject surface) {
        // The callback hears of the release only when it lands on a surface, and it hears before
        // the base class finishes the drop.
        if (surface && callback != null) { callback.OnDragDropRelease(surface); }
        base.OnDragDropRelease(surface);
    }

    private void OnApplicationPause(bool pauseStatus) {
        // Ends any drag when the app is paused, so no drag is left half finished.
        if (pauseStatus) { StopDragging(null); }
    }

    public interface IGhostCallback {
        void OnClone(GameObject original);
        void OnDragDropStart();
        void OnDragDropRelease(GameObject surface);
    }
}
