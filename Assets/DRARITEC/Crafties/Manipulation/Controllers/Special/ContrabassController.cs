/*
 * Makes a character play a contrabass when it holds one: the body switches to the playing state,
 * and a handler on the start animation starts the contrabass sound and fades the background music
 * out. Losing the instrument, or destroying this object, stops the sound and fades the music back
 * in.
 */
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Statistics;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers.Special
{

    public class ContrabassController : CharacterWithSpecialObjectController
    {
        [SerializeField]
        private Transform _soundPoint;

        [Dependency]
        public MusicController Music { private get; set; }

        /// <summary>
        /// A handler is registered on this animation with AnimTime and removed when the object is
        /// lost.
        /// </summary>
        private const string AnimName = "Base Layer.PlayingContrabass.StartPlaying";
        private const float AnimTime = 0.5f;
        private bool _contrabassPlaying;

        protected override void OnSpecialObjectFound()
        {
            // Characters without a PlayingContrabass body state get neither the state nor the
            // handler.
            if (CharController.HasBodyState(CharacterBodyState.PlayingContrabass))
            {
                CharController.SetBodyState(CharacterBodyState.PlayingContrabass);
                CharController.Handler.AddHandler(AnimName, StartPlayingContrabass, AnimTime);
            }
        }

        private void StartPlayingContrabass()
        {
            // The flag makes start and stop each run only once, so the music fade-out and fade-in
            // calls stay paired.
            if (!_contrabassPlaying)
            {
                Sound.ContrabassWork.Play(_soundPoint);
                Music.FadeOut();
                _contrabassPlaying = true;
            }
        }

        private void StopPlayingContrabass()
        {
            if (_contrabassPlaying)
            {
                Sound.ContrabassWork.Stop(_soundPoint);
                Music.FadeIn();
                _contrabassPlaying = false;
            }
        }

        protected override void OnSpecialObjectLost(bool characterLeaving)
        {
            // A leaving character keeps its body state; otherwise the character goes back to
            // Stand.
            if (!characterLeaving)
            {
                CharController.SetBodyState(CharacterBodyState.Stand);
            }
            CharController.Handler.RemoveHandler(AnimName, StartPlayingContrabass);
            StopPlayingContrabass();
        }
        
        private void OnDestroy()
        {
            StopPlayingContrabass();
        }
    }
}
