/*
 * Holds one side's CombatUnits, the modifier names applied to it, its total hits scored and its
 * retreat tile. CombatHelper fills it with AddUnit, adjusts hit chances, sorts it, then calls
 * Shoot or TutorialShoot and AssignHitsTaken. The query methods report strength, supply, isolation
 * and elite status for modifiers and results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatTeam
{
	private List<string> _modifiers;
	Team team;
	List<CombatUnit> units;
	int hitsScored;
	Tile retreat;

	#region Constructors

	public CombatTeam()
	{
		_modifiers = new List<string>();
		units = new List<CombatUnit>();
	}

	#endregion

	public Team Team
	{
		get { return team; }
		set { team = value; }
	}

	public int TeamInfantryStrength(bool includeIsolated = true)
	{
		int strength = 0;
		foreach (var unit in units)
		{
			if (unit.Type == UnitType.Inf || unit.Type == UnitType.Mech)
			{
				if (includeIsolated || !unit.IsIsolated())
				{
					strength += unit.Strength;
				}
			}
		}

		return strength;
	}

	public int TeamArmorStrength(bool includeIsolated = true)
	{
		int strength = 0;
		foreach (var unit in units)
		{
			if (unit.Type == UnitType.Armour)
			{
				if (includeIsolated || !unit.IsIsolated())
				{
					strength += unit.Strength;
				}
			}
		}

		return strength;
	}

	/// <summary>
	/// Isolated units add nothing here.
	/// </summary>
	public int TeamStrength(bool includeIsolated = true)
	{
		int strength = 0;
		foreach (var unit in units)
		{
			if (unit.IsIsolated())
			{
				continue;
			}
			
			strength += unit.Strength; 
		}
		return strength;
	}

	public Tile Retreat
	{
		get { return retreat; }
		set { retreat = value; }
	}

	public int HitsScored
	{
		get { return hitsScored; }
	}

	/// <summary>
	/// One entry per strength point of every unit that can shoot, each being the unit's hit chance
	/// in tenths; a hit chance of 4 gives 0.4.
	/// </summary>
	public List<double> GetBullets()
	{
		List<double> bullets = new List<double>();
		foreach (var unit in units)
		{
			if (!unit.Unit.CanShoot)
			{
				continue;
			}
			
			for (int i = 0; i < unit.Strength; i++)
			{
				bullets.Add(unit.HitChance * 0.1);
			}
		}

		return bullets;
	}

	public List<CombatUnit> GetCombatUnits()
	{
		var result = new List<CombatUnit>();
		foreach (var unit in units)
		{
			result.Add(unit);
		}

		return result;
	}

	public void AddUnit(Unit unit)
	{
		if (units == null)
		{
			units = new List<CombatUnit>();
		}
		var combatUnit = new CombatUnit(unit);
		// index records insertion order, before any Sort.
		combatUnit.index = units.Count;
		units.Add(combatUnit);
	}

	public void Sort()
	{
		units.Sort();
	}

	public void Shoot()
	{
		hitsScored = 0;
		foreach (var unit in units)
		{
			unit.Shoot();
			hitsScored += unit.HitsScored;
		}
	}


	public int SumStrength()
	{
		var result = 0;

		foreach (var unit in units)
		{
			result += unit.Strength;
		}

		return result;
	}

	/// <summary>
	/// Spreads exactly scored hits over all shots in unit order. Each shot hits on a coin flip, but
	/// a hit is forced once the hits still needed equal the shots left, so scored 3 with total
	/// strength 3 hits every shot. Unit counters are added to, not reset.
	/// </summary>
	public void TutorialShoot(int scored)
	{
		hitsScored = 0;
		int sum = SumStrength();

		foreach (var unit in units)
		{
			for (int i = 0; hitsScored < scored && i < unit.Strength; i++)
			{
				if (scored - hitsScored == sum || UnityEngine.Random.Range(0, 2) == 1)
				{
					unit.HitsScored += 1;
					hitsScored += 1;
				}
				sum--;
			}

			if (hitsScored == scored)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Hits go round-robin from the first unit, so 5 hits over 3 units give 2, 2 and 1; zero or
	/// negative input assigns nothing.
	/// </summary>
	public void AssignHitsTaken(int hitsTaken)
	{
		int i = 0;

		while (hitsTaken > 0)
		{
			units[i].AssignHitTaken();
			hitsTaken--;
			i = (i + 1) % units.Count;
		}
	}

	public int GetAliveUnitsCount()
	{
		return units.Where(obj => { return obj.Unit.TotalStrength > obj.HitsReceived; }).ToList().Count;
	}

	public int HitsTaken()
	{
		int sum = 0;

		foreach (var unit in units)
		{
			sum += unit.HitsReceived;
		}

		return sum;
	}

	public void PrintHitChance()
	{
		string message = string.Empty;

		foreach (var unit in units)
		{
			message += unit.Name + " " + unit.HitChance + "\n";
		}

		Debug.Log(message);
	}

	public void PrintHitsScored()
	{
		string message = string.Empty;

		foreach (var unit in units)
		{
			message += unit.Name + " " + unit.HitsScored + "\n";
		}

		Debug.Log(message);
	}

	public void PrintHitsTaken()
	{
		string message = string.Empty;

		foreach (var unit in units)
		{
			message += unit.Name + " " + unit.HitsReceived + "\n";
		}

		Debug.Log(message);
	}


	public bool TeamHasArmor()
	{
		foreach (var unit in units)
		{
			if (unit.Type == UnitType.Armour)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns true for an empty team, since no unit has supplies.
	/// </summary>
	public bool TeamOutOfSupplies()
	{
		foreach (var unit in units)
		{
			if (unit.HasSupplies())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true for an empty team, since no unit is non-isolated.
	/// </summary>
	public bool TeamIsIsolated()
	{
		foreach (var unit in units)
		{
			if (!unit.IsIsolated())
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Counts the strength of all units, not only infantry. It is true when elite strength is at
	/// least half; 3 elite of 5 total gives 6 &gt;= 5.
	/// </summary>
	public bool IsHalfInfantryElite()
	{
		int eliteStrength = 0;
		int totalStrength = 0;
		
		foreach (var unit in units)
		{
			totalStrength += unit.Strength;

			if (unit.IsElite)
			{
				eliteStrength += unit.Strength;
			}
		}

		return eliteStrength*2 >= totalStrength;
	}

	public bool HadUnitAboveStrength(int value)
	{
		foreach (var unit in units)
		{
			if (unit.OriginalStrength >= value)
			{
				return true;
			}
		}

		return false;
	}

	public void AddHitChance(int value)
	{
		foreach (var unit in units)
		{
			unit.HitChance += value;
		}
	}
	
	/// <summary>
	/// Only elite units of the given type change; the return value says whether any existed.
	/// </summary>
	public bool AddEliteHitChance(UnitType type, int value)
	{
		List<CombatUnit> eliteUnits = new List<CombatUnit>();
		
		foreach (var unit in this.units)
		{
			if (unit.IsElite && unit.Type == type)
			{
				eliteUnits.Add(unit);
			}
		}

		if (eliteUnits.Count > 0)
		{
			foreach (var combat in eliteUnits)
			{
				combat.HitChance += value;
			}

			return true;
		}

		return false;
	}

	public void AddModifier(string modifierName)
	{
		if (_modifiers == null)
		{
			_modifiers = new List<string>();
		}
		
		_modifiers.Add(modifierName);
	}

	public void RemoveModifier(string modifierName)
	{
		if (_modifiers == null)
		{
			return;
		}
		
		// Removes every copy, since AddModifier allows duplicates.
		while (_modifiers.Contains(modifierName))
		{
			_modifiers.Remove(modifierName);
		}
	}

	public bool HasModifier(string modifierName)
	{
		if (_modifiers == null)
		{
			return false;
		}
		
		return _modifiers.Contains(modifierName);
	}
}
