/*
 * Two-step confirmation. The first Confirmed call for a type shows its panel and the backdrop
 * sprite and returns false. A second call for the same type while that panel is shown hides both
 * and returns true. A type with no configured panel returns false.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class ConfirmMessage : MonoBehaviour
{
	[Serializable][Expandable]
	public class ConfirmPanel
	{
		[SerializeField, Inspect]
		public ConfirmType type;
		[SerializeField, Inspect]
		public GameObject panel;
	}

	[Inspect, SerializeField] private List<ConfirmPanel> _confirmPanels;
	[SerializeField, Inspect] private GameObject _bigSprite;

	private ConfirmPanel _activePanel;

	public bool Confirmed(ConfirmType type)
	{
		if (_activePanel != null && _activePanel.type == type)
		{
			_bigSprite.SetActive(false);
			_activePanel.panel.SetActive(false);
			_activePanel = null;
			return true;
		}

		_activePanel = _confirmPanels.Find(obj => obj.type == type);
		if (_activePanel == null)
		{
			return false;
		}
		
		_bigSprite.SetActive(true);
		_activePanel.panel.SetActive(true);
		
		return false;
	}

	public void HideConfirm()
	{
		if (_activePanel != null)
		{
			_bigSprite.SetActive(false);
			_activePanel.panel.SetActive(false);
			_activePanel = null;
		}
	}
}
