/*
 * Runs fishing for a character holding the rod. Finding the rod records a stat, unpauses the rod's
 * child Generator, and puts both rod and body into the fishing state. Each generated fish sets the
 * FishReady event and points the rod's and the character's RerouteMovableObject at the fish until
 * the fish is dragged. Losing the rod pauses the generator and undoes the fishing states.
 */
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.Generators;
using DRARITEC.Crafties.Statistics;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers.Special
{
    public class FishingController : CharacterWithSpecialObjectController
    {
        [Dependency]
        public StatsCollector Stats { private get; set; }

        protected override void OnSpecialObjectFound()
        {
            Debug.Log("START FISHING");
            
            // The stat uses the character's name and a fixed "PaperBoat" label.
            Stats.SpecialUsed(CharController.name, "PaperBoat");
            
            Generator childGenerator = SpecialObject.GetComponentInChildren<Generator>();
            childGenerator.OnGeneratedCallback += OnFishGenerated;
            childGenerator.Paused = false;
            SpecialObject.GetComponent<FishingRodAnimationController>().SetFishing(true);
            CharController.SetBodyState(CharacterBodyState.Fishing);
        }

        /// <summary>
        /// Runs while SpecialObject is still set, as the base class ensures; the body returns to
        /// Stand unless the character is leaving.
        /// </summary>
        protected override void OnSpecialObjectLost(bool characterLeaving)
        {
            Debug.Log("STOP FISHING");
            Generator childGenerator = SpecialObject.GetComponentInChildren<Generator>();
            childGenerator.OnGeneratedCallback -= OnFishGenerated;
            childGenerator.Paused = true;
            SpecialObject.GetComponent<FishingRodAnimationController>().SetFishing(false);
            
            if (!characterLeaving)
            {
                CharController.SetBodyState(CharacterBodyState.Stand);
            }
        }

        private void OnFishGenerated(MovableObject fish)
        {
            CharController.SetEvent("FishReady");
            SpecialObject.GetComponent<FishingRodAnimationController>().SetFishReady(true);
            // Each fish is watched only until its first drag, which clears the ready state and
            // both reroutes.
            fish.OnDragStartedCallback += OnFishDragStarted;
            SpecialObject.RerouteMovableObject = fish;
            CharController.GetComponent<MovableObject>().RerouteMovableObject = fish;
        }

        private void OnFishDragStarted(MovableObject fish)
        {
            CharController.UnsetEvent("FishReady");
            SpecialObject.GetComponent<FishingRodAnimationController>().SetFishReady(false);
            fish.OnDragStartedCallback -= OnFishDragStarted;
            SpecialObject.RerouteMovableObject = null;
            CharController.GetComponent<MovableObject>().RerouteMovableObject = null;
        }
    }
}
