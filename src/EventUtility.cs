/*
 * Debug timeline that draws, for every loaded event, a thin white bar from its start month to its
 * end month, with the event label beside it, inside a scroll view.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventUtility : MonoBehaviour {

    Texture2D line;
    List<Event> events;

    Vector2 scroll;

	// Use this for initialization
	void Awake () {
        // A 1x1 white texture stretched into each bar.
        line = new Texture2D(1, 1);
        line.SetPixel(0, 0, Color.white);
        line.Apply();
	}

    void Start() {
        // Caches the list object Events returns at Start; a later Init makes a new list that this
        // view does not see.
        events = EventManager.Instance.Events;
    }

    void OnGUI() {
        GUI.skin.label.font = null;
        float width = UnityEngine.Screen.width - 150;
        // Maps 216 month units onto the screen width minus 150 pixels.
        float scale = width / 216.0f;
        scroll = GUI.BeginScrollView(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), scroll, new Rect(0, 0, UnityEngine.Screen.width - 20, events.Count * 20 + 20));
        for (int i = 0; i < events.Count; i++) {
            // Months counted from January 1594: a start of March 1596 gives 2 * 12 + 3 = 27, drawn
            // at x = 130 + 27 * scale.
            int start = Mathf.Abs((1594 - events[i].StartYear)) * 12 + events[i].StartMonth;
            int end = Mathf.Abs((1594 - events[i].EndYear)) * 12 + events[i].EndMonth;
            GUI.DrawTexture(new Rect(130 + start * scale, 20 + i * 20, (end - start) * scale, 2), line);
            GUI.Label(new Rect(5, i * 20, 200, 20), events[i].label);
        }
        GUI.EndScrollView();
    }

}
