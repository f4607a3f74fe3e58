/*
 * Draws one coloured path line by spawning a LineRenderer prefab as a child; SetupLine must run
 * before AddLinePosition fills the points, and each SetupLine replaces the previous line.
 * DestroyLine removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineDrawer : MonoBehaviour
{
    public GameObject linePrefab;
    [SerializeField]
    private bool capEnds;
    [SerializeField]
    private int cornerRounding = 8;
    [SerializeField]
    private int capRounding = 6;

    private float lineWidth = 0.06f;

    private GameObject line;

    public void SetupLine(int length, Color playerColor)
    {
        if (line)
        {
            Destroy(line);
        }

        line = Instantiate(linePrefab, this.gameObject.transform);
        LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
        lineRenderer.startWidth = lineWidth;
        lineRenderer.endWidth = lineWidth;
        lineRenderer.startColor = playerColor;
        lineRenderer.endColor = playerColor;
        line.GetComponent<Renderer>().material.SetColor("_Color", playerColor);
        line.GetComponent<Renderer>().material.SetColor("_Color2", playerColor * Color.white);

        // Without capEnds the cap vertex count stays as the prefab has it.
        if (capEnds)
        {
            lineRenderer.numCapVertices = capRounding;
        }
        lineRenderer.numCornerVertices = cornerRounding;
        // The point count is fixed here, so AddLinePosition indexes must lie between 0 and length
        // minus one.
        lineRenderer.positionCount = length;
    }

    public void AddLinePosition(int index, Vector3 pos)
    {
        LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
        // Each point sits 0.2 units above the given position.
        Vector3 linePos = new Vector3(pos.x, pos.y + 0.2f, pos.z);
        lineRenderer.SetPosition(index, linePos);
    }

    public void DestroyLine()
    {
        if (line)
        {
            Destroy(line);
        }
    }
}
