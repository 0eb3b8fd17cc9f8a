/*
 * Draws a bar of team-coloured segments between two limit markers, one run per turn. Each call
 * first destroys the sprites made by the previous call.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class TimePassedIndicator : MonoBehaviour
{
    [SerializeField, Inspect] Transform _leftLimit;
    [SerializeField, Inspect] Transform _rightLimit;
    List<GameObject> _sprites;

    public void ShowTime(List<Pair<Team, float>> turns)
    {
        if (_sprites == null) {
            _sprites = new List<GameObject>();
        } else {
            foreach (GameObject s in _sprites) {
                Destroy(s.gameObject);
            }
            _sprites.Clear();
        }

        if (turns == null || turns.Count == 0) {
            return;
        }

        // Segments are laid end to end from the left limit. Each turn's fraction sets both the
        // segment's width scale and how far the next segment starts.
        Vector3 turnStart = _leftLimit.localPosition;
        foreach (Pair<Team, float> pair in turns)
        {
            for (int i = 0; i < 3; ++i)
            {
                // The prefab is picked by team name; for example, Team.Axis loads
                // MenuTimePassageIphone/AxisTime.
                UISprite sprite = ((GameObject)Instantiate(Resources.Load("MenuTimePassageIphone/" + pair.first.ToString() + "Time"))).GetComponent<UISprite>();
                sprite.transform.parent = transform;
                sprite.transform.localScale = new Vector3(pair.second, 1, 1);
                sprite.transform.localPosition = turnStart;

                _sprites.Add(sprite.gameObject);
            }

            // With the limits at x 0 and 200 and a fraction of 0.25, the next turn starts 50 units
            // to the right.
            turnStart.x += (_rightLimit.localPosition.x - _leftLimit.localPosition.x) * pair.second;
                
        }
    }
}
