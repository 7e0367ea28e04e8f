/*
 * Extension methods that apply one state query or action across a sequence of StatesContainer
 * objects. The query methods (CheckState and both IsEmptyOrDefault overloads) stop at the first
 * container that matches and return true, and they return false for an empty sequence. The action
 * methods visit every container in order.
 */
using System;
using System.Collections.Generic;

using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.StatesContainers;

using UnityEngine;

using Object = UnityEngine.Object;

namespace DRARITEC.Crafties.Extensions
{
	public static class MultiStateExtensions
	{
		/// <summary>
		/// Returns true as soon as any container's CheckCondition accepts the state.
		/// </summary>
		public static bool CheckState(this IEnumerable<StatesContainer> containers, string state)
		{
			foreach (StatesContainer container in containers)
			{
				if (container.CheckCondition(state))
				{
					return true;
				}
			}

			return false;
		}

		public static void CopyStates(this IEnumerable<StatesContainer> states, MovableObject mo)
		{
			foreach (StatesContainer state in states)
			{
				state.CopyState(mo);
			}
		}

		public static void MoveState(this IEnumerable<StatesContainer> states, MovableObject mo)
		{
			foreach (StatesContainer state in states)
			{
				// The true argument is passed to every container's MoveState call.
				state.MoveState(mo, true);
			}
		}

		/// <summary>
		/// Each container that accepts result.ObjectState switches to it. When soundPos is given,
		/// the sound plays once per accepting container, so two accepting containers play it twice.
		/// </summary>
		public static void ChangeStateOnCreation(this IEnumerable<StatesContainer> states, InteractionResult result, Transform soundPos = null)
		{
			foreach (StatesContainer state in states)
			{
				if (state.IsPossibleState(result.ObjectState))
				{
					state.ChangeState(result.ObjectState, true);
					if (soundPos != null)
					{
						result.Sound.Play(soundPos);
					}
				}
			}
		}

		/// <summary>
		/// True when at least one container in the group is empty or default, not when all of them
		/// are. A group with no containers gives false.
		/// </summary>
		public static bool IsEmptyOrDefault(this IEnumerable<StatesContainer> containers, string group)
		{
			foreach (StatesContainer container in containers)
			{
				if (container.ContainerGroup == group && container.IsEmptyOrDefault)
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsEmptyOrDefault(this IEnumerable<StatesContainer> containers)
		{
			foreach (StatesContainer container in containers)
			{
				if (container.IsEmptyOrDefault)
				{
					return true;
				}
			}

			return false;
		}
	}
}
