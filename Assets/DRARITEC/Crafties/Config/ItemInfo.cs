/*
 * Holds one item's settings, filled from the MainConfig JSON by ItemsConfig and returned by its
 * GetItemInfo. The keys of Interactions name other items, and IsItemUsingAsSubject searches them
 * across all items.
 */
namespace DRARITEC.Crafties.Config
{
    using System.Collections.Generic;
    using UnityEngine;
    
    public class ItemInfo
    {
        [Tooltip("Cписок тегов объектов, на которых нельзя расположить предмет")] public string[] CantBePlacedAt;
        [Tooltip("Характеристики объекта")] public ItemType Type;
        [Tooltip("Класть ли объект на бок  (при срывании) и если да на какой")] public RotateState RotateState;
        [Tooltip("Как ведет себя объект, когда его поставят в воду")] public FloatMethod FloatMethod;
        [Tooltip("Сколько генератор сможет сгенерировать объектов данного типа")] public int GenerateMax;
        [Tooltip("Лимит для перерсоздавания")] public int CreationLimit;
        [Tooltip("Possible Creations")] public Dictionary<string, Creation> Creations;
        /// <summary>
        /// Each InteractionResult supplies defaults for fields the JSON leaves out, such as
        /// Quantity 1.
        /// </summary>
        [Tooltip("Список взаимодействий")] public Dictionary<string, InteractionResult> Interactions;
        [Tooltip("Список изменений стейтов")] public Dictionary<string, List<StateChange>> StateChanges;
        [Tooltip("Является ли объект двуручным - и если является, то как он себя ведет")] public HandState HandState;

        /// <summary>
        /// Collections start empty, not null, so lookups on items without entries don't throw.
        /// </summary>
        public ItemInfo()
        {
            // Newtonsoft builds items through this constructor, so JSON that omits these keys
            // leaves them empty.
            CantBePlacedAt = new string[0];
            Creations = new Dictionary<string, Creation>(0);
            Interactions = new Dictionary<string, InteractionResult>(0);
            StateChanges = new Dictionary<string, List<StateChange>>(0);
        }
    }
}
