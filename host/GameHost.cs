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
        Engine.Reset();
        Root = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ProjcetManager"));
        Root.name = "ProjcetManager";
        Engine.Step();
    }

    // Runs one command line; returns what it prints.
    public string Execute(string line)
    {
        string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0 || p[0].StartsWith("#")) return "";
        switch (p[0])
        {
            case "frames": Engine.RunFrames(int.Parse(p[1])); return "";
            case "wait": Engine.RunSeconds(float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture)); return "";
            case "click": return Click(p[1], p[2]);
            case "key": Input.PressKey(KeyCode.Escape); Engine.RunFrames(3); return "";
            case "pause": Engine.ApplicationPause(true); Engine.Step(); return "";
            case "resume": Engine.ApplicationPause(false); Engine.Step(); return "";
            case "show": return Show();
            default: return "unknown command: " + p[0] + "\n";
        }
    }

    // A touch on a button: calls METHOD on the component of the object at PATH that has it.
    public string Click(string path, string method)
    {
        GameObject go = Find(path);
        if (go == null) return "not found: " + path + "\n";
        if (!go.activeInHierarchy) return "not active: " + path + "\n";
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            MethodInfo mi = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (mi == null) continue;
            mi.Invoke(mb, null);
            Engine.Step();
            return "";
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
            if (hash >= 0) { k = int.Parse(part.Substring(hash + 1)); name = part.Substring(0, hash); }
            List<Transform> matches = new List<Transform>();
            foreach (Transform t in scope) Search(t, name, matches, found != null);
            if (matches.Count < k) return null;
            found = matches[k - 1];
            scope = new List<Transform> { found };
        }
        return found.gameObject;
    }

    static void Search(Transform t, string name, List<Transform> matches, bool below)
    {
        if (!below && Plain(t.name) == name) matches.Add(t);
        for (int c = 0; c < t.childCount; c++) Search(t.GetChild(c), name, matches, false);
    }

    static bool Grey(UILabel label) { return label.color.r < 0.9f && label.color.r == label.color.g && label.color.g == label.color.b; }

    static string Plain(string name) { return name.Replace("(Clone)", "").Trim(); }

    // The visible screens: each active UI's labels and buttons, the board, and what OnGUI drew.
    public string Show()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in Engine.SceneRoots) ShowScreens(root.transform, sb);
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
        if (t.GetComponent<CUIBase>() != null)
        {
            sb.Append('[').Append(Plain(t.name)).Append("]\n");
            ShowWidgets(t, "", sb);
            return;
        }
        for (int c = 0; c < t.childCount; c++) ShowScreens(t.GetChild(c), sb);
    }

    static void ShowWidgets(Transform t, string path, StringBuilder sb)
    {
        for (int c = 0; c < t.childCount; c++)
        {
            Transform ch = t.GetChild(c);
            if (!ch.gameObject.activeInHierarchy) continue;
            string p = path + Plain(ch.name);
            UILabel label = ch.GetComponent<UILabel>();
            if (label != null && !string.IsNullOrEmpty(label.text)) sb.Append("  ").Append(p).Append(": ").Append(label.text.Replace("\n", " ")).Append(Grey(label) ? " (grey)" : "").Append('\n');
            if (ch.GetComponent<UIButton>() != null) sb.Append("  (button) ").Append(p).Append('\n');
            ShowWidgets(ch, p + "/", sb);
        }
    }
}
