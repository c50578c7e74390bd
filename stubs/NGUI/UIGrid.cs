// Stand-in for NGUI's UIWidgetContainer, UIGrid and UITable (NGUI 3.x is not rebuilt): they lay out their children, in child order, when Started or when repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIGrid : UIWidgetContainer
{
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = false;

    // as NGUI: the grid repositions in its next Update, then disables itself
    public bool repositionNow { set { if (value) enabled = true; } }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    // each child at its cell, row after row, from the top left
    public virtual void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform t in NGUIChildList(transform, hideInactive))
        {
            float fDepth = t.localPosition.z;
            t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, fDepth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }

    internal static List<Transform> NGUIChildList(Transform parent, bool bHideInactive)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (!bHideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        return list;
    }
}

public class UITable : UIWidgetContainer
{
    public int columns = 0;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    private bool m_bReposition = false;

    public bool repositionNow { set { if (value) { m_bReposition = true; enabled = true; } } }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void LateUpdate()
    {
        if (m_bReposition) Reposition();
        enabled = false;
    }

    // rows of `columns` cells (one row when 0); a column is as wide as its widest child widget, a row as tall as its tallest
    public virtual void Reposition()
    {
        m_bReposition = false;
        List<Transform> list = UIGrid.NGUIChildList(transform, hideInactive);
        int nColumns = columns > 0 ? columns : Mathf.Max(1, list.Count);
        int nRows = (list.Count + nColumns - 1) / nColumns;
        float[] arrWidth = new float[nColumns];
        float[] arrHeight = new float[nRows];
        for (int i = 0; i < list.Count; ++i)
        {
            Vector2 vSize = WidgetSize(list[i]);
            arrWidth[i % nColumns] = Mathf.Max(arrWidth[i % nColumns], vSize.x);
            arrHeight[i / nColumns] = Mathf.Max(arrHeight[i / nColumns], vSize.y);
        }

        float fY = 0f;
        for (int nRow = 0, i = 0; nRow < nRows; ++nRow)
        {
            float fX = 0f;
            for (int nCol = 0; nCol < nColumns && i < list.Count; ++nCol, ++i)
            {
                Vector2 vSize = WidgetSize(list[i]);
                list[i].localPosition = new Vector3(fX + padding.x + vSize.x * 0.5f, -(fY + padding.y + vSize.y * 0.5f), list[i].localPosition.z);
                fX += arrWidth[nCol] + padding.x * 2f;
            }
            fY += arrHeight[nRow] + padding.y * 2f;
        }
    }

    private static Vector2 WidgetSize(Transform t)
    {
        UIWidget pWidget = t.GetComponent<UIWidget>();
        return pWidget != null ? new Vector2(pWidget.width, pWidget.height) : Vector2.zero;
    }
}
