/*
 * Sprites for the minus sign, the tens digit and the units digit of a number up to two digits.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public partial class NumberImage : MonoBehaviour
{
	[Inspect]
	[SerializeField]
	private UISprite _sign;

	[Inspect]
	[SerializeField]
	private UISprite _tens;

	[Inspect]
	[SerializeField]
	private UISprite _units;
}
