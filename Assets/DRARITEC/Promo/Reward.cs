/*
 * Immutable record of one granted reward: its id, and whether the promo code that granted it was
 * consumable.
 */
namespace DRARITEC.Promo {
    public class Reward {
        private readonly string _id;
        private readonly bool _consumable;

        public Reward(string id, bool consumable) {
            _id = id;
            _consumable = consumable;
        }

        public string Id {
            get { return _id; }
        }


        public bool Consumable {
            get { return _consumable; }
        }

        

    }
}
