/*
 * Hint data that counts as satisfied when its owner sits under an object named in RequiredObjects,
 * or, for ids containing Dig, when no heap under the hint root is empty; otherwise the base rule
 * decides. Assigning Owner hooks into the InteractionComplete events of the scene's movable
 * objects named in RequiredInstruments, and a matching interaction calls OnSatisfied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.Manipulation.Controllers;
using Logic;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
	public class UseRequiredInstrumentHintData : RandomHintData
	{
		private readonly List<MovableObject> _instruments = new List<MovableObject>();

		public UseRequiredInstrumentHintData(RandomHintData hintData) : base(hintData) { }
		public UseRequiredInstrumentHintData() : base() { }

		public override bool IsSatisfied
		{
			get
			{

				// Walks from the owner's parent up to the root, so being placed inside a required
				// object satisfies the hint.
				if((Owner)!= null && Owner.transform.parent != null)
				{

					foreach(var req in RequiredObjects)
					{

						if(CheckNameMatchUpwards(Owner.transform.parent, req))
						{
							return true;
						}
					}
					
				}


				if(Id.Contains("Dig"))
				{

					var heaps = HintManager.StaticRoot.GetComponentsInChildren<HeapController>();


					// Zero empty heaps, including a scene with no heaps at all, satisfies a Dig
					// hint.
					if(heaps.Count(hc => hc.HeapState == HeapState.Empty) == 0)
						return true;

				}
				
				
				return base.IsSatisfied;
			}

			set
			{
				base.IsSatisfied = value;
			}
		}

		public override CharacterMovableObject Owner
		{
			get
			{
				return base.Owner;
			}
			set
			{
				base.Owner = value;

				if (HintManager.MovableObjects == null) return;
				if (RequiredInstruments.Count == 0) return;
				
				// Instruments are collected only while the list is empty, so reassigning Owner
				// does not subscribe a second time.
				if (_instruments.Count == 0)
				{
					foreach (var mo in HintManager.MovableObjects.Where(mo => mo != null && RequiredInstruments.Contains(mo.name)))
					{
						if (mo != null) mo.InteractionComplete += InteractionComplete;
						_instruments.Add(mo);
					}
				}
			}
		}


		private bool CheckNameMatchUpwards(Transform obj, string name)
		{
			if (obj.name == name) return true;
			if (obj.parent == null) return false;
			return CheckNameMatchUpwards(obj.parent, name);
		}

		private bool CheckNameMatchDownwards(Transform obj, string name)
		{
			var child = obj.Find(name);
			return child != null;
		}

		private void InteractionComplete(InteractiveObject otherObject)
		{

			// This id is satisfied by any interaction of a tracked instrument.
			if(Id == "GUI_Hints_Saw")
			{
				OnSatisfied();
				return;

			}
			foreach(var req in RequiredObjects)
			{

				// Matches the other object's ancestors or a direct child by name; each matching
				// requirement calls OnSatisfied, so it may run more than once.
				if(CheckNameMatchUpwards(otherObject.transform, req) || CheckNameMatchDownwards(otherObject.transform, req))
				{
					OnSatisfied();
				}
			}
			
		}
	}

}
