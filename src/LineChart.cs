/*
 * Draws connecting segments between UI points: Start gives every point except the last a line
 * object as a child, and each frame those lines are stretched and turned to reach the next point.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineChart : MonoBehaviour
{
    public GameObject linePrefab;
    public List<RectTransform> allPoint = new List<RectTransform>();

    void Start()
    {
        for (int i = 0; i < allPoint.Count; i++)
        {
            if (i < allPoint.Count - 1)
            {
                GameObject newLine = Instantiate(linePrefab);
                newLine.transform.SetParent(allPoint[i]);
                newLine.transform.localPosition = Vector2.zero;
                newLine.transform.localScale = new Vector3(1, 0.1f, 1);
            }
        }
    }

    void Update()
    {
        UpdateLineChart();
    }

    public void UpdateLineChart()
    {
        for (int i = 0; i < allPoint.Count; i++)
        {
            print(allPoint[i].anchoredPosition);
            if (i < allPoint.Count - 1 && allPoint[i + 1] != null)
            {
                var direction = allPoint[i + 1].anchoredPosition - allPoint[i].anchoredPosition;
                // The line must be the point's first child. For points at (0,0) and (30,40) the
                // direction is (30,40), so the line width becomes 50, while its height stays fixed
                // at 50.
                allPoint[i].GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector3(direction.magnitude, 50, 0);
                allPoint[i].GetChild(0).right = direction;
            }
        }
    }
}
