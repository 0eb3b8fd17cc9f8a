/*
 * Base for the multiplayer list tables, adding column sorting over the rows a subclass stores in
 * _rows. SortBy sorts the rows by one column's label text and moves them into the existing slot
 * positions, while an arrow sprite marks the sorted column and its direction. UpdateGames resets
 * that sort state whenever a subclass rebuilds its rows.
 */
using System.Collections.Generic;
using System;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(true)]
public class MultiplayerTable : MonoBehaviour {
	protected List<GameObject> _rows;

    [Inspect]
    [SerializeField]
    private UISprite _arrow; 

	string _lastColumnName = string.Empty;

	protected void UpdateGames()
	{
		this._arrow.gameObject.SetActive (false);
        this._lastColumnName = string.Empty;
	}

	public void SortBy( Transform column )
	{
		if (this._rows == null || this._rows.Count == 0) 
		{
			return;
		}

		var columnName = column.name;

		// Slots are read in list order before sorting, so the first sorted row takes the first
		// slot's position, and so on.
		var positions = new Vector3[this._rows.Count];
		for (int i = 0; i < this._rows.Count; i++) 
		{
			positions[i] = this._rows[i].transform.localPosition;
		}

		// A second click on the same column sorts descending and flips the arrow; that click also
		// clears _lastColumnName, so a third click sorts ascending again.
		var mul = this._lastColumnName == columnName ? -1 : 1;

        this._arrow.gameObject.SetActive(true);
        this._arrow.transform.localPosition = column.localPosition + new Vector3(7.5f, 0f, 0f);
        this._arrow.transform.localRotation = this._lastColumnName == columnName
            ? Quaternion.Euler(new Vector3(0, 0, 180))
            : Quaternion.Euler(Vector3.zero);

        this._lastColumnName = this._lastColumnName == columnName ? string.Empty : columnName;
		// Compares labels case-insensitively using the child named like the clicked column, so
		// every row needs a label with that name.
		this._rows.Sort( (a1, a2) => mul * string.Compare(a1.transform.FindChild(columnName).GetComponent<UILabel>().text, a2.transform.FindChild(columnName).GetComponent<UILabel>().text, true));

		for (int i = 0; i < this._rows.Count; i++) 
		{
			this._rows [i].transform.localPosition = positions[i];
		}
	}
}
