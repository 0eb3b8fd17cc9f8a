/*
 * Maps numeric error codes to message strings, kept as an editable list on a ScriptableObject
 * asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using AdvancedInspector;

[AdvancedInspector]
public class MultiplayerErrors : ScriptableObject 
{
	[Serializable, Expandable]
	private class Error
	{
		[SerializeField, Inspect]
		public int errorCode;
		[SerializeField, Inspect]
		public string error;
	}


	[SerializeField, Inspect]
	private List<Error> _errors;

	/// <summary>
	/// The first entry with a matching code wins; an unknown code yields an empty string.
	/// </summary>
	public string GetError(int errorCode)
	{
		var error = _errors.FirstOrDefault(obj => obj.errorCode == errorCode);
		if (error != null)
			return error.error;           

		return string.Empty;
	}
}
