using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Multiresolution
{
	/// <summary>
	/// Picks the resolution set for the screen and scales the NGUI roots to it.
	/// </summary>
	public interface IMultiresolutionManager
	{
		int FixedHeight { get; }

		IEnumerable<string> AvailableResolutions { get; }

		IEnumerable<MultiresolutionData.ResolutionData> AvailableResolutionData { get; }

		string CurrentResolution { get; }

		MultiresolutionData.ResolutionData CurrentResolutionData { get; }

		int CurrentManualHeightOverideIndex { get; }

		void Init(MultiresolutionData data);

		bool SetupCurrentResolution(bool force = false);

		void UpdateObject(GameObject go);
	}
}
