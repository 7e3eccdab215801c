/*
 * Computes a quadratic Bézier arc from this object's own position to point2 and reveals it a few
 * vertices per frame on a LineRenderer. Setting startAnimation makes the next Update call
 * DrawQuadCurve, which fills the 50 positions and sets finishCalculation. Each later Update then
 * raises the visible vertex count by drawSpeed until the whole arc shows. Start must run first,
 * because it allocates positions.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BezierCurve : MonoBehaviour {

    public LineRenderer lineRenderer;

    public Transform point0;
    public Transform point1;
    public Transform point2;

    /// <summary>
    /// Set to 50 in Start; it is both the length of positions and the cap on revealed vertices.
    /// </summary>
    int numPoints;

    Vector3[] positions;
    float count = 0;
    float dist = 0;
    public float drawSpeed = 1;

    public bool startAnimation = false;
    bool finishCalculation = false;

    private void Awake()
    {
        // point0 always ends up as this object's transform, whatever was assigned in the
        // inspector.
        point0 = this.gameObject.transform;
    }
    void Start()
    {
        numPoints = 50;
        positions = new Vector3[numPoints];
        // Nothing is drawn until the reveal in Update begins.
        lineRenderer.positionCount = 0;
    }

    void Update()
    {

        if (startAnimation)
        {
            startAnimation = false;
            DrawQuadCurve();
        }

        // Shows drawSpeed more vertices per frame until all numPoints are shown; count is a float
        // so drawSpeed can step fractionally.
        if (finishCalculation && count < numPoints)
        {
            count += drawSpeed;
            // Min stops the count passing 50, since count can overshoot: with drawSpeed 3 it goes
            // 48, then 51.
            lineRenderer.positionCount = Mathf.Min((int)count, numPoints);
            lineRenderer.SetPositions(positions);
        }

    }

    Vector3 CalculateLinearBezierPoint(float t, Vector3 p0, Vector3 p1)
    {
        return p0 + (t * (p1 - p0));
    }

    Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {

        float u = 1f - t;
        float tt = t * t;
        float uu = u * u;

        // Example: t = 0.5 gives u = 0.5, so the point is 0.25·p0 + 0.5·p1 + 0.25·p2.
        return (uu * p0) + (2 * u * t * p1) + (tt * p2);
    }

    void DrawLinearCurve()
    {

        for (int i = 0; i < numPoints; i++)
        {
            // t runs from 0 to 1, so the last point is point1.
            float t = (float)i / (numPoints - 1);
            positions[i] = CalculateLinearBezierPoint(t, point0.position, point1.position);
            lineRenderer.SetPosition(i, positions[i]);
        }

    }

    void DrawQuadCurve()
    {
        // The control point's x and z lie midway between the endpoints, and its y sits 50 above
        // point0. With both endpoints at y 0, the arc peaks at 0.5·50 = 25 when t = 0.5.
        Vector3 p1 = new Vector3((point0.position.x + point2.position.x) / 2, (point0.position.y + 50f), (point0.position.z + point2.position.z) / 2);

            for (int i = 0; i < numPoints; i++)
            {
                // t = i/49, so i = 0 lands on point0 and i = 49 lands on point2.
                float t = (float)i / (numPoints - 1);
                positions[i] = CalculateQuadraticBezierPoint(t, point0.position, p1, point2.position);
        }
        // Only now does Update start revealing vertices.
        finishCalculation = true;
    }
}
