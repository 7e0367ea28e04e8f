/*
 * Base data for a hint: required objects and instruments by name, timing, per-scene intensity, and
 * an owner character. The copy constructor duplicates the lists and the dictionary, so a copy
 * never shares them with its source. UpdateData recomputes the two availability flags from
 * HintManager's object lists. OnSatisfied raises Satisfied for listeners such as Hint. JsonIgnore
 * keeps runtime state out of serialized data.
 */
using System.Collections.Generic;
using System.Linq;

using DRARITEC.Crafties.Manipulation.Controllers;

using Newtonsoft.Json;

namespace DRARITEC.Crafties.UI
{
	public class HintData
	{
		public string Id;
		public List<string> RequiredObjects = new List<string>();
		public List<string> RequiredInstruments = new List<string>();
		public Dictionary<string, float> IntencityForScene = new Dictionary<string, float>();

		public float Lifetime;
		public float AppearDelay;

		private CharacterMovableObject _owner;
		public string PermanentOwnerName;

		public HintData()
		{
		}

		public HintData(HintData hintData)
		{
			// A null source leaves every field at its default.
			if (hintData != null)
			{
				Id = hintData.Id;
				RequiredObjects = new List<string>(hintData.RequiredObjects);
				RequiredInstruments = new List<string>(hintData.RequiredInstruments);
				IntencityForScene = new Dictionary<string, float>(hintData.IntencityForScene);
				Lifetime = hintData.Lifetime;
				AppearDelay = hintData.AppearDelay;
				PermanentOwnerName = hintData.PermanentOwnerName;
				// Goes through the virtual setter, so a subclass override runs here.
				IsSatisfied = hintData.IsSatisfied;
			}
		}

		[JsonIgnore]
		public bool AtLeastOneRequiredObjectExists { get; private set; }

		[JsonIgnore]
		public bool AtLeastOneRequiredInstrumentExists { get; private set; }

		[JsonIgnore]
		public virtual bool IsSatisfied { get; set; }

		[JsonIgnore]
		public virtual bool CanBeShown
		{
			get
			{
				return true;
			}
		}

		[JsonIgnore]
		public virtual CharacterMovableObject Owner
		{
			get { return _owner; }

			set
			{
				// With no permanent name, or "None", the assigned value is kept. Otherwise value
				// is ignored and the one character with that name is looked up; SingleOrDefault
				// throws if two share the name. If MovableObjects is null, the owner stays
				// unchanged.
				if (string.IsNullOrEmpty(PermanentOwnerName) || PermanentOwnerName == "None")
				{
					_owner = value;
				}
				else if (HintManager.MovableObjects != null)
				{
					_owner = HintManager.MovableObjects.OfType<CharacterMovableObject>().SingleOrDefault(mo => mo != null && mo.name == PermanentOwnerName);
				}
			}
		}

		public void UpdateData()
		{
			// Ids containing "Weapon" need both a Stick and a Hammerhead or Spearhead present,
			// rather than any single required object.
			if (Id.Contains("Weapon"))
			{
				var stick = HintManager.MovableObjects.FirstOrDefault(mo => mo != null && mo.name.Contains("Stick"));
				var hasHead = HintManager.MovableObjects.Exists(mo => mo != null && (mo.name.Contains("Hammerhead") || mo.name.Contains("Spearhead")));
				var hasStick = stick != null;
				var isWeaponExists = hasStick && hasHead;

				AtLeastOneRequiredObjectExists = RequiredObjects.Count == 0 || isWeaponExists;
			}
			else
			{
				// An empty list counts as met. A movable object matches when its name contains a
				// required entry, so "Stick (1)" matches "Stick". Static objects and instruments
				// must match exactly.
				AtLeastOneRequiredObjectExists = RequiredObjects.Count == 0 || HintManager.MovableObjects.Any(mo => mo != null && RequiredObjects.Exists(ro => mo.name.Contains(ro))) ||
				                                 HintManager.StaticObjects.Any(so => RequiredObjects.Contains(so));
			}

			AtLeastOneRequiredInstrumentExists = RequiredInstruments.Count == 0 || HintManager.MovableObjects.Any(mo => mo != null && RequiredInstruments.Contains(mo.name));
		}

		public event System.Action Satisfied;

		public void OnSatisfied()
		{
			// Skips raising the event when nothing has subscribed.
			if (Satisfied != null)
			{
				Satisfied();
			}
		}
	}
}
