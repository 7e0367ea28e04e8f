using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.Manipulation.Controllers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRARITEC.Crafties.UI
{
	/// <summary>
	/// Component of a location. Keeps track of the objects of the location that hint data checks
	/// against, and gives each character present a hint bubble that shows, one after another,
	/// hints picked at random from the hint data file.
	/// </summary>
	public class HintManager : MonoBehaviour
	{
		/// <summary>
		/// Resource holding the hint data by kind; a kind names its data class, e.g. "Consume" for
		/// ConsumeHintData.
		/// </summary>
		private const string HintsFile = "Config/Hints";

		[SerializeField]
		private GameObject _hintPrefab;

		[SerializeField]
		private GameObject _staticRoot;

		private readonly List<KeyValuePair<Type, JObject>> _hintsData = new List<KeyValuePair<Type, JObject>>();
		private readonly Dictionary<CharacterMovableObject, Hint> _hints = new Dictionary<CharacterMovableObject, Hint>();

		/// <summary>
		/// Movable objects of the location; entries may be destroyed objects (null).
		/// </summary>
		public static List<MovableObject> MovableObjects { get; set; }

		/// <summary>
		/// Names of the static objects of the location.
		/// </summary>
		public static IEnumerable<string> StaticObjects { get; set; }

		/// <summary>
		/// Root of the location's static objects.
		/// </summary>
		public static GameObject StaticRoot { get; set; }

		public void Awake()
		{
			StaticRoot = _staticRoot;
			StaticObjects = _staticRoot.GetComponentsInChildren<Transform>().Select(t => t.name).ToList();
			var kinds = JsonConvert.DeserializeObject<Dictionary<string, JObject[]>>(Resources.Load<TextAsset>(HintsFile).text);
			foreach (var kind in kinds)
			{
				var type = Type.GetType(typeof(HintData).Namespace + "." + kind.Key + "HintData", true);
				_hintsData.AddRange(kind.Value.Select(data => new KeyValuePair<Type, JObject>(type, data)));
			}
		}

		/// <summary>
		/// Objects come and go (spawned, dragged in from the character panel), so they are looked
		/// up every frame; a character seen for the first time gets its bubble.
		/// </summary>
		public void Update()
		{
			MovableObjects = FindObjectsOfType<MovableObject>().ToList();
			foreach (var character in MovableObjects.OfType<CharacterMovableObject>())
			{
				if (!_hints.ContainsKey(character))
				{
					var hint = NGUITools.AddChild(FindObjectOfType<UIRoot>().gameObject, _hintPrefab).GetComponent<Hint>();
					_hints.Add(character, hint);
					StartCoroutine(ShowHints(character, hint));
				}
			}
		}

		/// <summary>
		/// While the character exists: picks a hint, waits its AppearDelay, shows it unless the wish
		/// is already met or its required objects or instruments are gone, and waits until the bubble
		/// hides (lifetime over or wish met).
		/// </summary>
		private IEnumerator ShowHints(CharacterMovableObject character, Hint hint)
		{
			while (character != null)
			{
				var data = PickHint(character);
				// With nothing to wish for, the character is looked at again a second later.
				yield return new WaitForSeconds(data != null ? data.AppearDelay : 1f);
				// What it asks for may have gone during the delay (eaten, destroyed): it is not shown then.
				if (data != null && character != null && RequirementsPresent(data))
				{
					hint.Data = data;
					hint.Id = data.Id;
					hint.Owner = character;
					if (!data.IsSatisfied)
					{
						hint.Show();
					}
				}
				do
				{
					yield return null;
				}
				while (hint.IsVisible);
			}
			_hints.Remove(character);
			Destroy(hint.gameObject);
		}

		/// <summary>
		/// A new copy of one of the hints for this character in this scene whose required objects
		/// and instruments are present, picked at random weighted by IntencityForScene; null when
		/// there is none.
		/// </summary>
		private HintData PickHint(CharacterMovableObject character)
		{
			var scene = SceneManager.GetActiveScene().name;
			var candidates = _hintsData.Select(h => (HintData)h.Value.ToObject(h.Key))
				.Where(d => string.IsNullOrEmpty(d.PermanentOwnerName) || d.PermanentOwnerName == "None" || d.PermanentOwnerName == character.name)
				.Where(d => Intencity(d, scene) > 0)
				.ToList();
			candidates = candidates.Where(RequirementsPresent).ToList();

			var roll = UnityEngine.Random.Range(0f, candidates.Sum(d => Intencity(d, scene)));
			foreach (var data in candidates)
			{
				roll -= Intencity(data, scene);
				if (roll <= 0)
				{
					return data;
				}
			}
			return candidates.LastOrDefault();
		}

		/// <summary>
		/// Looks again at the location: whether the hint's required objects and instruments are there.
		/// </summary>
		private static bool RequirementsPresent(HintData data)
		{
			data.UpdateData();
			return data.AtLeastOneRequiredObjectExists && data.AtLeastOneRequiredInstrumentExists;
		}

		private static float Intencity(HintData data, string scene)
		{
			float intencity;
			return data.IntencityForScene.TryGetValue(scene, out intencity) ? intencity : 0;
		}

		/// <summary>
		/// The bubbles live under the UI root, which outlives the location.
		/// </summary>
		public void OnDestroy()
		{
			foreach (var hint in _hints.Values.Where(h => h != null))
			{
				Destroy(hint.gameObject);
			}
		}
	}
}
