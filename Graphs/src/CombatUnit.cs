/*
 * Wraps a Unit for one combat with its own strength snapshot, hit chance and hit counters, so
 * modifiers and hits change these fields rather than the Unit. Shoot rolls once per strength
 * point, and CompareTo orders units for CombatTeam.Sort.
 */
using System;
using UnityEngine;

public class CombatUnit : IComparable
{
	Unit unit;
	int hitsReceived;
	int hitsScored;
	int hitChance;
	int strength;

	public int index;

	public CombatUnit(Unit unit)
	{
		this.unit = unit;
		this.hitsReceived = 0;
		// Base hit chance is 4 for armour and 3 otherwise; lacking supplies overrides either to 2.
		this.hitChance = unit.UnitType == UnitType.Armour ? 4 : 3;
		this.strength = unit.TotalStrength;

		if (!unit.HasSupplies())
		{
			this.hitChance = 2;
		}
	}

	public CombatUnit(CombatUnit unit)
	{
		this.unit = unit.Unit;
		this.hitsReceived = unit.hitsReceived;
		this.hitsScored = unit.hitsScored;
		this.hitChance = unit.hitChance;
		this.strength = unit.strength;
	}
	
	//Passthroughs
	public Team Team
	{
		get { return unit.Team; }
	}
	public Unit Unit
	{
		get { return unit; }
	}
	public string Name
	{
		get {return unit.name;}
	}

	public bool IsElite
	{
		get { return unit.IsElite; }
	}

	public int Strength
	{
		get { return strength; }
		set { strength = value; }
	}

	public int OriginalStrength
	{
		get { return unit.OriginalStrength; }
	}
	
	public UnitType Type
	{
		get { return unit.UnitType; }
	}

	public bool HasSupplies()
	{
		return unit.HasSupplies();
	}

	public bool IsIsolated()
	{
		return unit.IsIsolated();
	}

	public int HitsReceived
	{
		get { return hitsReceived; }
		set { hitsReceived = value; }
	}

	public int HitsScored
	{
		get { return hitsScored; }
		set { hitsScored = value; }
	}

	public int HitChance
	{
		get { return hitChance; }
		set { hitChance = value; }
	}

	public void Shoot()
	{
		hitsScored = 0;

		if (!unit.CanShoot)
		{
			return;
		}
		
		// One roll per strength point; a roll below hitChance scores a hit.
		for (int shot = 0; shot < Strength; shot++)
		{
			var hit = MyRandom.Range(0, 10);
			hitsScored += hit < hitChance ? 1 : 0;
		}
	}

	public void AssignHitTaken()
	{
		hitsReceived++;
	}

	/// <summary>
	/// Stronger units sort first; on equal strength, armour comes before other types.
	/// </summary>
	public int CompareTo(object obj)
	{
		CombatUnit other = obj as CombatUnit;

		if (other == null)
		{
			throw new System.ArgumentException("Argument is not a CombatUnit");
		}
		
		if (Strength > other.Strength)
		{
			return -1;
		}
		else if (Strength < other.Strength)
		{
			return 1;
		}
		else
		{
			if (Type == UnitType.Armour && other.Type != UnitType.Armour)
			{
				return -1;
			}
			else if (Type != UnitType.Armour && other.Type == UnitType.Armour)
			{
				return 1;
			}
			return 0;
		}
	}
}
