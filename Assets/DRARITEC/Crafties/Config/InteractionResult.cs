/*
 * Describes one outcome of an item interaction: the states that allow it, the interaction type,
 * the result id, the count, which objects are kept, the spawned state and the sound. The tooltips
 * label these fields in the inspector.
 */
namespace DRARITEC.Crafties.Config
{
    using DRARITEC.Crafties.Audio;
    using UnityEngine;

    public class InteractionResult
    {
        /// <summary>
        /// Lazily creates one shared instance; its fields are public and mutable, so a change made
        /// through it is seen by every caller.
        /// </summary>
        public static InteractionResult NoInteraction
        {
            get
            {
                if (null == _noInteraction)
                    _noInteraction = new InteractionResult();
                
                return _noInteraction;
            }
        }

        [Tooltip("Стейты позволяющие создание обЪекта")] public string FirstAllowState;
        [Tooltip("Стейты позволяющие создание обЪекта")] public string SecondAllowState;
        [Tooltip("Тип взаимодействия")] public InteractionType Interaction;
        [Tooltip("Результат взаимодействия")] public string Result;
        [Tooltip("Сколько объектов нужно создать")] public int Quantity;
        [Tooltip("Какие объекты нужно уничтожить, а какие нужно оставить")] public InteractionKeepStatus KeepStatus;
        [Tooltip("Состояние  объекта при его создании")] public string ObjectState;
        [Tooltip("Звук")] public Sound Sound;

        private static InteractionResult _noInteraction;
        
         /// <summary>
         /// Sets the defaults: empty result, type None, quantity 1, DestroyBoth and the Interaction
         /// sound, while the state strings stay null.
         /// </summary>
         public InteractionResult()
        {
            Result = string.Empty;
            Interaction = InteractionType.None;
            Quantity = 1;
            KeepStatus = InteractionKeepStatus.DestroyBoth;
            Sound = Sound.Interaction;
        }
    }
}
