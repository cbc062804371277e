/*
 * Draws a curved line from a start to an end point with a LineRenderer, revealing it vertex by
 * vertex over a fixed time and then hiding it. The curve is a quadratic Bezier whose control point
 * is the midpoint raised by h, sampled at resolution points. Show rebuilds the points and
 * activates the object, and Update grows the vertex count each frame until the effect time runs
 * out.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITargetLine : MonoBehaviour
{
    /// <summary>
    /// Number of sampled points; the minimum of 2 keeps the step 1/(resolution - 1) from dividing
    /// by zero.
    /// </summary>
    [Range(2, 50)]
    [SerializeField] int resolution = 10;

    [Range(-50, 50)]
    [SerializeField] float h = 10f;

    [SerializeField] Vector3 startPoint;
    [SerializeField] Vector3 endPoint;

    /// <summary>
    /// Snapshot of the inputs used for the last CreatePoint, compared in UpdateForEditor to detect
    /// changes.
    /// </summary>
    private int currentResolution;
    private float currentH;
    private Vector3 currentStartPoint;
    private Vector3 currentEndPoint;

    private const float EFFECT_TIME = 0.32f;
    private LineRenderer lineRenderer;
    private float effectStartTime;
    private float effectStepTime;
    private float effectEndTime;

    List<Vector3> points = new List<Vector3>();

    public bool IsShowing
    {
        get { return gameObject.activeSelf; }
        // Setting either value restarts the effect clock, and the object's active state is what
        // Update checks.
        private set
        {
            EffectStartTime = Time.time;
            gameObject.SetActive(value);
        }
    }

    public void Show(Vector3 startPoint, Vector3 endPoint)
    {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        CreatePoint();
        IsShowing = true;
    }

    float EffectStartTime
    {
        get { return effectStartTime; }
        set
        {
            effectStartTime = value;
            effectEndTime = value + EFFECT_TIME;
            // Each vertex gets an equal slice of the effect time; with resolution 10 that is 0.032
            // s per vertex.
            effectStepTime = EFFECT_TIME / resolution;
        }
    }

    LineRenderer LineRenderer
    {
        get {
            if (!lineRenderer) {
                lineRenderer = gameObject.GetComponent<LineRenderer>();
                if (!lineRenderer)
                {
                    lineRenderer = gameObject.AddComponent<LineRenderer>();
                }
            }
            return lineRenderer;
         }
    }

    void Start()
    {
        CreatePoint();
    }

    /// <summary>
    /// Calls to this are removed from builds without UNITY_EDITOR; in the editor it rebuilds the
    /// curve when any inspector value differs from the snapshot.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void UpdateForEditor()
    {
        if (currentResolution != resolution || currentH != h || currentStartPoint != startPoint || currentEndPoint != endPoint)
        {
            CreatePoint();
        }
    }

    void Update()
    {
        if (IsShowing)
        {
            if (Time.time >= effectEndTime)
            {
                IsShowing = false;
            }
            else
            {
                // E.g. 0.1 s in with a 0.032 s step gives 3 + 1 = 4 vertices; since elapsed stays
                // below 0.32, the count never exceeds resolution, so points[i] stays in range.
                int vertexCount = (int)((Time.time - effectStartTime) / effectStepTime) + 1;
                LineRenderer.SetVertexCount(vertexCount);
                for (int i = 0; i < vertexCount; i++)
                {
                    LineRenderer.SetPosition(i, points[i]);
                }
            }
        }
    }

    void CreatePoint()
    {
        currentResolution = resolution;
        currentH = h;
        currentStartPoint = startPoint;
        currentEndPoint = endPoint;

        points.Clear();

        // The control point sits h units above the midpoint, so a negative h bends the curve
        // downward.
        Vector3 p1 = (startPoint + endPoint) / 2f + Vector3.up * h;

        // Spacing by resolution - 1 makes the last sample p = 1, which lands exactly on endPoint.
        float step = 1f / (resolution - 1);
        for (int i = 0; i < resolution; i++)
        {
            float p = i * step;
            float s = 1 - p;
            // Standard quadratic Bezier: (1-p)^2 start + 2(1-p)p control + p^2 end.
            var cp = s * s * startPoint + 2 * s * p * p1 + p * p * endPoint;
            points.Add(cp);
        }
    }
}
