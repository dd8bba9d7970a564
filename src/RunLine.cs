/*
 * Shows one icon per loaded Ghost along a vertical line, offset by how far that ghost was ahead of
 * or behind the player at the same elapsed time. It also reports the player's place. Load replaces
 * the runners and their icons, keyed by _id. Set is called repeatedly with the player's distance
 * and time to move the icons and refresh their text.
 */
using UnityEngine;
using System.Collections.Generic;

public class RunLine : MonoBehaviour
{
    public RunnerIcon prefab;
    public TextMesh positionText;

    List<Ghost> runners = new List<Ghost>();
    Dictionary<string, RunnerIcon> icons = new Dictionary<string, RunnerIcon>();

    public void Clear()
    {
        foreach (var run in runners)
        {
            Remove(run._id);
        }
        runners.Clear();
    }

    public void Load(List<Ghost> recordings)
    {
        Clear();

        runners.AddRange(recordings);

        foreach (var item in runners)
        {
            Debug.Log("Item: " + item.username + " points:" + item.points.Count + " time:" + item.RealDuration + " distance:" + item.RealDistance);
            var icon = Instantiate(prefab);
            icon.transform.parent = prefab.transform.parent;
            icon.transform.localPosition = prefab.transform.localPosition;
            icon.gameObject.SetActive(true);
            // Dictionary.Add throws if two recordings share an _id.
            icons.Add(item._id, icon);
        }
    }

    /// <summary>
    /// Counts ghosts strictly farther along at this time, so ties are not counted. With ghosts at
    /// 120 and 100 and the player at 100, the result is 1.
    /// </summary>
    public int Position(double distance, float time)
    {
        int pos = 0;
        foreach (var run in runners)
        {
            float runnerDist = run.DistanceAtTime(time);
            if (runnerDist > distance)
            {
                ++pos;
            }
        }

        return pos;
    }

    public void Set(float distance, float time)
    {
        foreach (var run in runners)
        {
            float change = run.DistanceAtTime(time) - distance;
            var icon = icons[run._id];
            // Eases each icon toward its target at a rate of Time.deltaTime * 5. The target is
            // change / 20 above the prefab, so a ghost 40 m ahead aims 2 units higher.
            icon.transform.localPosition = Vector3.Lerp(icon.transform.localPosition, new Vector3(0, prefab.transform.localPosition.y + change / 20, 0), Time.deltaTime * 5);
            icon.nameText.text = run.username;
            int wholeChange = (int)change;
            // The cast truncates toward zero, so 12.9 shows "+12m" and -0.7 shows "0m".
            icon.distanceText.text = (wholeChange > 0 ?"+":"") +wholeChange.ToString("N0") + "m";
        }

        positionText.text = TextTools.ToPlace(Position(distance, time)) + " Place";
    }

    void Remove(string id)
    {
        Destroy(icons[id].gameObject);
        icons.Remove(id);
    }
}
