// Stand-in for the Awesomium web view kit (Awesomium.Core's ToUri, Awesomium.Unity's
// WebUIComponent): the view keeps the address it was told to show and reads the page back when it
// is a local file. Nothing is rendered.
using System;
using System.IO;
using UnityEngine;

namespace Awesomium.Core
{
	public static class UriExtensions
	{
		/// <summary>A file path or an address as a Uri (null when it is neither).</summary>
		public static Uri ToUri(this string address)
		{
			if (string.IsNullOrEmpty(address)) return null;
			Uri uri;
			if (Uri.TryCreate(address, UriKind.Absolute, out uri)) return uri;
			try
			{
				return new Uri(Path.GetFullPath(address));
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}

namespace Awesomium.Unity
{
	public class WebUIComponent : MonoBehaviour
	{
		[NonSerialized] Uri mSource;
		[NonSerialized] string mPageText;

		/// <summary>True after Focus, until another page is set.</summary>
		public bool IsFocused { get; private set; }

		/// <summary>The page's text when Source is a local file that exists, else null.</summary>
		public string PageText { get { return mPageText; } }

		public Uri Source
		{
			get { return mSource; }
			set
			{
				mSource = value;
				IsFocused = false;
				mPageText = null;
				if (value != null && value.IsFile && File.Exists(value.LocalPath))
					mPageText = File.ReadAllText(value.LocalPath);
			}
		}

		public void Focus()
		{
			IsFocused = true;
		}
	}
}
