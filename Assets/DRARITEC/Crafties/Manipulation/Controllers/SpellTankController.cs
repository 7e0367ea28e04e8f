/*
 * Each SpellContainer entry describes one spell: the dropped object's name that triggers it, the
 * effect object, an optional effect attached to the camera, a sound, and whether the bubbles
 * pause. The tank consumes dropped objects, and each entry whose name matches the object is cast
 * before the base consumption runs. While a spell's effect plays, the tank stops accepting drops.
 * The effect's completion callback removes the camera effect, restores the bubbles and turns
 * accepting back on.
 */
using System;
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Manipulation.Drop;
using UnityEngine;

[Serializable]
public class SpellContainer
{
    public string Name;
    public GameObject SpellFx;
    public GameObject CameraPlaneFxPrefab;
    public Sound Sound;
    public bool DisableBubbles;
}

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    internal sealed class SpellTankController : ConsumeSlotDropDetector
    {
        [SerializeField] private GameObject _bubblesFx;
        [SerializeField] private GameObject _soundFx;
        [SerializeField] private SpellContainer[] _spells;

        /// <summary>
        /// Every matching entry is cast, so duplicate names cast several spells.
        /// </summary>
        protected override void ConsumeProcess()
        {
            foreach (var spell in _spells)
            {
                if (AttachedMovableObject.name == spell.Name)
                {
                    CastSpell(spell);
                }
            }

            base.ConsumeProcess();
        }

        private void CastSpell(SpellContainer spell)
        {
            GameObject cameraPlaneFx = null;
            // Without an IEffect on SpellFx, the spell only logs a warning and does nothing else.
            IEffect effect = spell.SpellFx.GetComponent<IEffect>();

            if (effect == null)
            {
                Debug.LogWarning("Нет аниматора для заклинаний!: " + spell.SpellFx.name);

                return;
            }

            if (spell.DisableBubbles)
            {
                SwitchBubblesFx();
            }

            spell.Sound.Play();

            if (spell.CameraPlaneFxPrefab != null)
            {
                // Placed at the main camera and parented to it so it follows the view.
                cameraPlaneFx = Instantiate(spell.CameraPlaneFxPrefab);
                cameraPlaneFx.transform.position = Camera.main.transform.position;
                cameraPlaneFx.transform.parent = Camera.main.transform;
            }

            effect.Play(() =>
            {
                if (cameraPlaneFx != null)
                {
                    Destroy(cameraPlaneFx);
                    cameraPlaneFx = null;
                }


                if (spell.DisableBubbles)
                {
                    SwitchBubblesFx();
                }

                spell = null;
                AcceptEnabled = true;
            });

            // Set after Play is started; the completion callback sets it back to true.
            AcceptEnabled = false;
        }

        /// <summary>
        /// Toggles rather than sets, so the calls before and after a spell return both objects to
        /// their earlier state.
        /// </summary>
        private void SwitchBubblesFx()
        {
            _bubblesFx.SetActive(!_bubblesFx.activeSelf);
            _soundFx.SetActive(!_soundFx.activeSelf);
        }
    }
}
