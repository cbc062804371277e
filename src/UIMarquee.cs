/*
 * Scrolls a label leftward once Setup gives it text, and restarts it from the right edge after it
 * fully leaves.
 */
using UnityEngine;

public class UIMarquee : MonoBehaviour {
    private const float SPEED = 80;
    private static readonly float WIDTH_W = 320f;
    private bool isSetup;
    [SerializeField] private UILabel label;
    [SerializeField] private float speed;

    private void Awake() {
        if (!label) {
            label = GetComponentInChildren<UILabel>();
            // Only a label found here is moved to start at the right edge; an assigned label keeps
            // its scene position.
            label.transform.localPosition = Vector3.right * WIDTH_W;
        }
    }

    private void Update() {
        if (!isSetup) { return; }
        var t = label.transform;
        t.localPosition += Vector3.left*speed*Time.deltaTime;
        // A label 200 wide wraps once x drops below -520, and jumps back to x = 320.
        if (t.localPosition.x < -(WIDTH_W + label.width)) {
            t.localPosition = Vector3.right*WIDTH_W;
        }
    }

    public void Setup(string text) {
        label.text = text;
        speed = SPEED;
        isSetup = true;
    }
}
