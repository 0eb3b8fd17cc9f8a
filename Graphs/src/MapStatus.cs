/*
 * Passes each unit in the given list to Players.Instance.RegisterUnit, in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapStatus : MonoBehaviour {

	public void RegisterUnits (List<Unit> allUnits) {
		foreach (Unit u in allUnits)
		{
			Players.Instance.RegisterUnit(u);
		}
	}
}
