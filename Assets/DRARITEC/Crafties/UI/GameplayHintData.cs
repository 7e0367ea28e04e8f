/*
 * Hint data carrying an object id, a slot id and a linked satisfaction hint.
 */
namespace DRARITEC.Crafties.UI
{
	public class GameplayHintData : HintData
	{
		public string ObjectId;
		public string SlotId;
		public string SatisfactionHintId;
		public GameplayHintData SatisfactionHint;
	}
}
