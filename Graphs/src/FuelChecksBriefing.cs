/*
 * On each enable, hides every paper and then fills one paper per fuel shortage from the game
 * manager, in order. Each paper gets the shortage text followed by a randomly chosen localized
 * message.
 */
using AdvancedInspector;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[AdvancedInspector]
public class FuelChecksBriefing : MonoBehaviour
{
    [SerializeField, Inspect]
    private GameObject[] _papers;

    [SerializeField, Inspect]
    private string[] _messages;

    private void OnEnable()
    {
        Reset();

        List<string> fuelShortages = GameManager.Instance.FuelShortages;

        if (fuelShortages == null)
            return;

        // Shortages beyond the paper count are not shown, and papers beyond the shortage count
        // stay hidden.
        for (int i = 0; i < _papers.Length && i < fuelShortages.Count; i++)
        {
            _papers[i].transform.FindChild("Text").GetComponent<TextMeshPro>().text = fuelShortages[i] + " - " + RandomMessage();
            _papers[i].SetActive(true);
        }
    }

    private void Reset()
    {
        foreach (GameObject go in _papers)
        {
            go.SetActive(false);
        }
    }

    private string RandomMessage()
    {
        // The integer overload of Random.Range excludes its upper bound, so the index stays in
        // range; _messages must hold at least one id.
        return LanguageManager.Instance.GetTextForId(_messages[Random.Range(0, _messages.Length)]);
    }
}
