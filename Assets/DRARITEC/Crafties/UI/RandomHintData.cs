namespace DRARITEC.Crafties.UI
{
	/// <summary>
	/// Hint data of the hints picked at random for a character, weighted by IntencityForScene.
	/// </summary>
	public class RandomHintData : HintData
	{
		public RandomHintData()
		{
		}

		public RandomHintData(RandomHintData hintData) : base(hintData)
		{
		}
	}
}
