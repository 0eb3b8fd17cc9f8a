/*
 * Fade settings: the alpha drop per step in 255ths, and the seconds to hold before fading starts.
 */
using AdvancedInspector;
using TMPro;
using UnityEngine;

[AdvancedInspector]
public partial class PassPopup : MonoBehaviour
{
	private TextMeshPro _text;

	[SerializeField][Inspect]
	private int _decaySpeed;

	[SerializeField]
	[Inspect]
	private float _delayTime;
}
