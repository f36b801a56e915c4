/*
 * Keeps a UI line pointing at a world object. Each frame the world endpoint is projected into the
 * canvas, lineEnd moves there, and a LineRenderer joins lineStart to lineEnd.
 */
using UnityEngine;

public class UICommentBoard : MonoBehaviour {
    public Transform lineStart;
    public Transform lineEnd;
    public Transform worldEndpoint;

    private Camera mainCamera;
    private Canvas canvas;
    private LineRenderer lineRenderer;

    void Start()
    {
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        canvas = transform.root.GetComponent<Canvas>();
        lineRenderer = GetComponent<LineRenderer>();
    }

    void Update()
    {
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, worldEndpoint.position);
        Vector2 localPos;
        RectTransform canvasRect = canvas.transform as RectTransform;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, mainCamera, out localPos);
        // lineEnd must be a RectTransform. The canvas-local point is written as its localPosition,
        // so it lands on the projection when lineEnd's parent shares the canvas's local frame.
        RectTransform lineEndRect = lineEnd as RectTransform;
        lineEndRect.localPosition = localPos;

        lineRenderer.SetPosition(0, lineStart.position);
        lineRenderer.SetPosition(1, lineEnd.position);
    }

}
