/*
 * Asset listing scenario names and the teams on each side for new games.
 */
using UnityEngine;

[AdvancedInspector.AdvancedInspector]
public class NewGameDescription : ScriptableObject
{
    [SerializeField][AdvancedInspector.Inspect] public string[] scenarioName;
    [SerializeField][AdvancedInspector.Inspect] public Team[] sides;
}
