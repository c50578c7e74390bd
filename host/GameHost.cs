// The host: plays Unity's part. It boots the first scene's object (prefab ProjcetManager),
// runs frames and turns typed commands into touches, keys and pauses. No game logic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public class GameHost
{
    public GameObject Root { get; private set; }

    public void Boot()
    {
        // Boots from a fresh engine state, creates the first scene's object from the prefab and
        // runs one frame so it has been stepped before the first command.
        Engine.Reset();
        Root = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ProjcetManager"));
        // Renamed from Unity's "(Clone)" name so the root reads as the prefab name in paths and in
        // Show output.
        Root.name = "ProjcetManager";
        Engine.Step();
    }

    // Runs one command line; returns what it prints.
    public string Execute(string line)
    {
        // Words are split on spaces with empty entries dropped, so repeated spaces are harmless; a
        // line starting with "#" is a comment. A missing argument or an unparsable number throws
        // to the caller rather than returning a message.
        string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0 || p[0].StartsWith("#")) return "";
        switch (p[0])
        {
            case "frames": Engine.RunFrames(int.Parse(p[1])); return "";
            // Invariant culture so "0.5" parses the same on any machine locale.
            case "wait": Engine.RunSeconds(float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture)); return "";
            case "click": return Click(p[1], p[2]);
            case "touch": return Touch(ParseFloat(p[1]), ParseFloat(p[2]));
            case "drag": return Drag(ParseFloat(p[1]), ParseFloat(p[2]), ParseFloat(p[3]), ParseFloat(p[4]));
            case "swap": return Swap(int.Parse(p[1]), int.Parse(p[2]));
            // Takes no argument: always presses Escape, then runs 3 frames for the game to react.
            case "key": Input.PressKey(KeyCode.Escape); Engine.RunFrames(3); return "";
            // One frame is stepped after the pause change so the game sees it before the next
            // command.
            case "pause": Engine.ApplicationPause(true); Engine.Step(); return "";
            case "resume": Engine.ApplicationPause(false); Engine.Step(); return "";
            case "show": return Show();
            default: return "unknown command: " + p[0] + "\n";
        }
    }

    static float ParseFloat(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

    // A tap at a screen point: mouse down, held a frame, up.
    public string Touch(float x, float y)
    {
        Input.SetMousePosition(new Vector3(x, y, 0f));
        // The button stays down over 2 frames before release, then 1 more frame runs for the
        // release.
        Input.SetMouseButton(0, true);
        Engine.RunFrames(2);
        Input.SetMouseButton(0, false);
        Engine.RunFrames(1);
        return "";
    }

    // Mouse down at the first point, moved to the second over 6 frames, then up.
    public string Drag(float x1, float y1, float x2, float y2)
    {
        Input.SetMousePosition(new Vector3(x1, y1, 0f));
        Input.SetMouseButton(0, true);
        Engine.RunFrames(1);
        // Six equal steps, the last landing exactly on the end point: from (0,0) to (60,120) the
        // pointer visits (10,20), (20,40) … (60,120). The whole drag takes 1 + 6 + 1 = 8 frames.
        for (int i = 1; i <= 6; i++)
        {
            Input.SetMousePosition(new Vector3(x1 + (x2 - x1) * i / 6f, y1 + (y2 - y1) * i / 6f, 0f));
            Engine.RunFrames(1);
        }
        Input.SetMouseButton(0, false);
        Engine.RunFrames(1);
        return "";
    }

    // A drag from tile A to tile B of the board: the pick tiles' screen points through the UI camera.
    public string Swap(int a, int b)
    {
        Vector3? pa = TileScreenPoint(a), pb = TileScreenPoint(b);
        // Both points are looked up first; the message names A if A is missing, else B.
        if (pa == null || pb == null) return "no board tile " + (pa == null ? a : b) + "\n";
        return Drag(pa.Value.x, pa.Value.y, pb.Value.x, pb.Value.y);
    }

    static Vector3? TileScreenPoint(int nTile)
    {
        // No UI camera means no screen point, so Swap reports the tile as missing.
        if (CUIManager.Get == null || CUIManager.Get.m_pUiCamera == null) return null;
        foreach (GameObject root in Engine.SceneRoots)
            foreach (CPickTile pick in root.GetComponentsInChildren<CPickTile>())
                if (pick.m_nTileIndex == nTile) return CUIManager.Get.m_pUiCamera.WorldToScreenPoint(pick.transform.position);
        return null;
    }

    // A touch on a button: calls METHOD on the component of the object at PATH that has it.
    public string Click(string path, string method)
    {
        GameObject go = Find(path);
        if (go == null) return "not found: " + path + "\n";
        // An object that exists but is inactive is reported, not clicked.
        if (!go.activeInHierarchy) return "not active: " + path + "\n";
        // the button's handler: on the object or, as NGUI's onClick targets, on a parent
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
            {
                MethodInfo mi = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (mi == null) continue;
                mi.Invoke(mb, null);
                Engine.Step();
                return "";
            }
        }
        return "no method " + method + " on " + path + "\n";
    }

    // PATH: a /-path of object names (each found below the one before), or one name anywhere; NAME#K is the K-th of that name.
    public GameObject Find(string path)
    {
        List<Transform> scope = new List<Transform>();
        foreach (GameObject root in Engine.SceneRoots) scope.Add(root.transform);
        Transform found = null;
        foreach (string part in path.Split('/'))
        {
            string name = part;
            int k = 1, hash = part.IndexOf('#');
            // "Name#2" means the second match in depth-first order; K counts from 1 and defaults
            // to 1.
            if (hash >= 0) { k = int.Parse(part.Substring(hash + 1)); name = part.Substring(0, hash); }
            List<Transform> matches = new List<Transform>();
            // The first part searches every root including the roots themselves; later parts
            // search strictly below the previous match.
            foreach (Transform t in scope) Search(t, name, matches, found != null);
            // Fewer than K matches for any part makes the whole path not found.
            if (matches.Count < k) return null;
            found = matches[k - 1];
            scope = new List<Transform> { found };
        }
        return found.gameObject;
    }

    static void Search(Transform t, string name, List<Transform> matches, bool below)
    {
        // The scope node itself is skipped when searching below it; names compare with "(Clone)"
        // removed and trimmed.
        if (!below && Plain(t.name) == name) matches.Add(t);
        for (int c = 0; c < t.childCount; c++) Search(t.GetChild(c), name, matches, false);
    }

    /// <summary>
    /// Grey means equal red, green and blue with red below 0.9: (0.5,0.5,0.5) is grey, white
    /// (1,1,1) is not.
    /// </summary>
    static bool Grey(UILabel label) { return label.color.r < 0.9f && label.color.r == label.color.g && label.color.g == label.color.b; }

    static string Plain(string name) { return name.Replace("(Clone)", "").Trim(); }

    // The visible screens: each active UI's labels and buttons, the board, and what OnGUI drew.
    public string Show()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in Engine.SceneRoots) ShowScreens(root.transform, sb);
        ShowBoard(sb);
        if (GUI.DrawnLabels.Count > 0)
        {
            sb.Append("[GUI]\n");
            foreach (string s in GUI.DrawnLabels) sb.Append("  ").Append(s).Append('\n');
        }
        return sb.ToString();
    }

    void ShowScreens(Transform t, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        // A screen stops the descent: any screen nested inside it is listed among its widgets, not
        // as a screen of its own.
        if (t.GetComponent<CUIBase>() != null)
        {
            sb.Append('[').Append(Plain(t.name)).Append("]\n");
            ShowWidgets(t, "", sb);
            return;
        }
        for (int c = 0; c < t.childCount; c++) ShowScreens(t.GetChild(c), sb);
    }

    // The current area as 9 rows of 9 cells: a jewel (1..6 normal, H/V/B/T+colour line, bomb, timer:count, SB super bomb,
    // TB target bomb, ST stone, MI moving item; "." none, "#" inactive tile), then "/oN.L" for each obstacle ob_N of level L (read from its image code).
    static void ShowBoard(StringBuilder sb)
    {
        CSceneInGame scene = CSceneManager.Get != null ? CSceneManager.Get.CurrentScene as CSceneInGame : null;
        CMapInfoManager map = CMapInfoManager.Get;
        // Only drawn in the in-game scene once tile 0 of the current area exists.
        if (scene == null || map == null || map.CurrentStageData == null || map.GetTileEntity(map.CurrentStageData.m_nNowPlayBlock, 0) == null) return;
        int nArea = map.CurrentStageData.m_nNowPlayBlock, nLength = map.TileLength;
        List<CObstacleEntity> listObstacle = map.GetAreaObstacleEntityList(nArea);
        string[] arrCell = new string[nLength * nLength];
        int nWidth = 1;
        for (int i = 0; i < arrCell.Length; i++)
        {
            CTileEntity tile = map.GetTileEntity(nArea, i);
            CJewelEntity jewel = map.GetJewelEntity(nArea, i) as CJewelEntity;
            string s = jewel != null ? JewelCode(jewel) : (tile != null && tile.IsActive ? "." : "#");
            foreach (CObstacleEntity ob in listObstacle)
                if (ob.TileIndex == i) s += "/o" + (ob.GetImageIndex() / 10000 % 100) + (ob.GetImageIndex() % 100 > 0 ? "." + ob.GetImageIndex() % 100 : "");
            arrCell[i] = s;
            // Every cell is padded to the widest one so columns line up.
            nWidth = Math.Max(nWidth, s.Length);
        }
        // Areas print 1-based: block index 0 shows as "area 1/N".
        sb.Append("[board] area ").Append(nArea + 1).Append('/').Append(map.CurrentStageData.m_lstAreaBlock.Count).Append('\n');
        for (int r = 0; r < nLength; r++)
        {
            sb.Append(' ');
            for (int c = 0; c < nLength; c++) sb.Append(' ').Append(arrCell[r * nLength + c].PadRight(nWidth));
            sb.Append('\n');
        }
    }

    static string JewelCode(CJewelEntity jewel)
    {
        E_EntityObjectType e = jewel.EntityObjectType;
        // Special types are matched before the range check, so their enum values do not matter
        // here.
        if (e == E_EntityObjectType.eJewel_SB) return "SB";
        if (e == E_EntityObjectType.eTargetBomb) return "TB";
        if (e == E_EntityObjectType.eBlockingMoveAbleStone) return "ST";
        if (e == E_EntityObjectType.eMovingItem) return "MI";
        int n = (int)e;
        if (n < 0 || n > (int)E_EntityObjectType.eJewel_TB6) return e.ToString();
        // Types 0..eJewel_TB6 are taken as groups of six: plain, H, V, B, then timer; n=8 gives
        // group 1, colour 3, so "H3".
        string strColour = (n % 6 + 1).ToString();
        switch (n / 6)
        {
            case 0: return strColour;
            case 1: return "H" + strColour;
            case 2: return "V" + strColour;
            case 3: return "B" + strColour;
            default: return "T" + strColour + ":" + jewel.TimerCount;
        }
    }

    static void ShowWidgets(Transform t, string path, StringBuilder sb)
    {
        for (int c = 0; c < t.childCount; c++)
        {
            Transform ch = t.GetChild(c);
            if (!ch.gameObject.activeInHierarchy) continue;
            string p = path + Plain(ch.name);
            UILabel label = ch.GetComponent<UILabel>();
            // Newlines become spaces so each label stays on one output line.
            if (label != null && !string.IsNullOrEmpty(label.text)) sb.Append("  ").Append(p).Append(": ").Append(label.text.Replace("\n", " ")).Append(Grey(label) ? " (grey)" : "").Append('\n');
            if (ch.GetComponent<UIButton>() != null) sb.Append("  (button) ").Append(p).Append('\n');
            UIProgressBar bar = ch.GetComponent<UIProgressBar>();
            if (bar != null) sb.Append("  (bar) ").Append(p).Append(": ").Append(bar.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
            ShowWidgets(ch, p + "/", sb);
        }
    }
}
