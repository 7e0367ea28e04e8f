/*
 * Lazily builds the IMGUI styles and background textures used by the purchase dialog, caching each
 * in a static field on first access. Each style is copied from GUI.skin at the moment it is first
 * read, so it reflects whatever skin is active then. The window and button styles pull in Back and
 * BackInverted, which load image files synchronously from project-relative paths through
 * LoadTexture. A failed load returns null, which leaves the cache field empty, so the next access
 * tries the load again.
 */
using System.IO;
using System.Threading;
using UnityEngine;

namespace FenleNix.Default
{
	static class GuiHelper
	{
		/// <summary>
		/// A relative path: LoadTexture resolves it against the process working directory with
		/// Path.GetFullPath.
		/// </summary>
		const string BackTexPath = "Assets/FenleNix/Editor/Resources/white.png";

		const string BackInvertedTexPath = "Assets/FenleNix/Editor/Resources/white_inverted.png";

		static GUIStyle _windowStyle;
		
		static GUIStyle _titleStyle;

		static GUIStyle _labelStyle;

		static GUIStyle _buttonStyle;

		static GUIStyle _textFieldStyle;

		static Texture2D _backTexture;

		static Texture2D _backInvertedTexture;

		public static GUIStyle WindowStyle
		{
			get
			{
				return  _windowStyle ?? (_windowStyle = CreateWindowStyle());
			}
		}

		public static GUIStyle TitleStyle
		{
			get
			{
				return _titleStyle ?? (_titleStyle = CreateTitleStyle());
			}
		}

		public static GUIStyle LabelStyle 
		{ 
			get
			{
				return _labelStyle ?? (_labelStyle = CreateLabelStyle());
			}
		}

		public static GUIStyle ButtonStyle 
		{
			get 
			{
				return _buttonStyle ?? (_buttonStyle = CreateButtonStyle());
			}
		}

		public static GUIStyle TextFieldStyle
		{
			get
			{
				return _textFieldStyle ?? (_textFieldStyle = CreateTextFieldStyle());
			}
		}

		public static Texture2D Back
		{
			get 
			{
				return _backTexture ?? (_backTexture = LoadTexture(BackTexPath));
			}
		}

		public static Texture2D BackInverted
		{
			get
			{
				return _backInvertedTexture ?? (_backInvertedTexture = LoadTexture(BackInvertedTexPath));
			}
		}

		static GUIStyle CreateWindowStyle()
		{
			// The box skin supplies the frame, and the loaded white texture replaces its normal
			// background.
			return new GUIStyle(GUI.skin.box)
			{
				fontStyle = FontStyle.Bold,
				fontSize = 20,
				normal = { background = Back }
			};
		}

		static GUIStyle CreateTitleStyle()
		{
			return new GUIStyle(GUI.skin.label)
			{
				fontStyle = FontStyle.Bold,
				alignment = TextAnchor.UpperCenter,
				fontSize = 20,
				normal = { textColor = Color.black }
			};
		}

		static GUIStyle CreateLabelStyle()
		{
			return new GUIStyle(GUI.skin.label)
			{
				fontStyle = FontStyle.Bold,
				alignment = TextAnchor.MiddleCenter,
				fontSize = 15,
				normal = { textColor = Color.black }
			};
		}
		
		static GUIStyle CreateTextFieldStyle()
		{
			return new GUIStyle(GUI.skin.textField)
			{
				fontStyle = FontStyle.Bold,
				alignment = TextAnchor.MiddleLeft,
				fontSize = 15,
				normal = { textColor = Color.black }
			};
		}

		static GUIStyle CreateButtonStyle()
		{
			// While pressed, the button swaps to the inverted texture; hover keeps the normal
			// texture and only turns the text blue.
			return new GUIStyle(GUI.skin.button)
			{
				fontSize = 30,
				normal = { background = Back, textColor = Color.black },
				active = { background = BackInverted, textColor = Color.blue },
				hover = { background = Back, textColor = Color.blue },
			};
		}

		/// <summary>
		/// Blocks the calling thread until the local file request completes, then returns the
		/// texture, or null after logging the error.
		/// </summary>
		static Texture2D LoadTexture(string path)
		{
			var www = new WWW("file://" + Path.GetFullPath(path));
			while (!www.isDone)
			{
				// Each poll that finds the request unfinished costs a full second on the calling
				// thread.
				Thread.Sleep(1000);
			}
			if (www.error != null)
			{
				Log.E("Can't download texture: " + www.error);
				return null;
			}
			// The returned texture does not keep its pixel data readable from script.
			return www.textureNonReadable;
		}
	}
}
