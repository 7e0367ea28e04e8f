using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRARITEC.Multiresolution
{
    /// <summary>
    /// Содержит в себе все настройки по использовнаию мультирезолюции.
    /// </summary>
    public class MultiresolutionData : ScriptableObject
    {
        public const string FileName = "MultiresolutionData"; // Имя файла data, которая использутее для конфигурации мультирезолюции

        /// <summary>
        /// Конфигурация по расширению:
        /// Название, визуальный масштаб атласа, максимальная высота последнего сета, замены шрифтов и замены текстур.
        /// </summary>
        [SerializeField]
        public MultiresolutionData.ResolutionData[] Resolutions;

        /// <summary>
        /// Название стандартного шрифта, относительно которого будут подменяться резервные шрифты.
        /// </summary>
        [SerializeField]
        public string[] ReferenceFonts;

        /// <summary>
        /// Название стандартного мателиала, относительно которого будут подменяться резервные мателиалы.
        /// </summary>
        [SerializeField]
        public string[] ReferenceMaterials;

        /// <summary>
        /// Ручное выставление высоты в ноде UIRoot.
        /// Используется для того, что бы подбирать систему размеров для каждого устройства индивидуально
        /// </summary>
        [SerializeField]
        public MultiresolutionData.ManualHeightOverride[] ManualHeightOverrides;


        /// <summary>
        /// Размер экрана в пикселях при авторизации интерфейса.
        /// Уровень, на котором будет создаваться весь интерфейс. От него будет расчитываться автовыставление размера экрана.
        /// </summary>
        [SerializeField]
        public int AuthoringWidth; // Ширина экрана при которой проводилась вёрстка

        /// <summary>
        /// Размер экрана в пикселях при авторизации интерфейса.
        /// Уровень, на котором будет создаваться весь интерфейс. От него будет расчитываться автовыставление размера экрана.
        /// </summary>
        [SerializeField]
        public int AuthoringHeight; // Высота экрана при которой проводилась вёрстка

        /// <summary>
        /// The last entry is treated as the source set. This throws if Resolutions is empty.
        /// </summary>
        public MultiresolutionData.ResolutionData SourceAtlasResolution
        {
            get
            {
                return this.Resolutions[this.Resolutions.Length - 1];
            }
        }

        /// <summary>
        /// Every entry except the last one. This is empty when only one set is configured.
        /// </summary>
        public IEnumerable<MultiresolutionData.ResolutionData> DependantAtlasResolutions
        {
            get
            {
                for (int i = 0; i < this.Resolutions.Length - 1; ++i)
                    yield return this.Resolutions[i];
            }
        }

        /// <summary>
        /// Fills in defaults for a fresh asset. The reference font and material arrays are reset
        /// only when Resolutions was null.
        /// </summary>
        public void OnEnable()
        {
            this.hideFlags = HideFlags.None;

            if (this.Resolutions == null)
            {
                this.Resolutions = new MultiresolutionData.ResolutionData[1]
                {
                    new MultiresolutionData.ResolutionData()
                    {
                        Name = "HD",
                        PixelSize = 1f,
                        MaximumHeight = 1366
                    }
                };
                this.ReferenceFonts = new string[0];
                this.ReferenceMaterials = new string[0];
            }
            if (this.ManualHeightOverrides == null)
                this.ManualHeightOverrides = new MultiresolutionData.ManualHeightOverride[0];
            // The authoring size is set only while AuthoringWidth is 0, using the screen
            // orientation at the moment the asset is enabled. Portrait gives 640x960, and
            // landscape or square gives 960x640.
            if (this.AuthoringWidth != 0)
                return;
            if (UnityEngine.Screen.height > UnityEngine.Screen.width)
            {
                this.AuthoringWidth = 640;
                this.AuthoringHeight = 960;
            }
            else
            {
                this.AuthoringWidth = 960;
                this.AuthoringHeight = 640;
            }
        }

        /// <summary>
        /// Returns null, after logging, when the asset is not found under Resources, so callers
        /// must handle null.
        /// </summary>
        public static MultiresolutionData Load()
        {
            MultiresolutionData multiresolutionData = Resources.Load<MultiresolutionData>("MultiresolutionData");
            if (multiresolutionData == null)
                Debug.Log("Can't load 'MultiresolutionData' from resources.");
            return multiresolutionData;
        }

        [System.Serializable]
        public class ResolutionData
        {
            /// <summary>
            /// Произвольное имя расширения. Можно указать максимально ёмко
            /// </summary>
            [SerializeField]
            public string Name;

            /// <summary>
            /// Визуальный масштаб атласа. Различия визуального размера для каждого из сетов. Том больше это значение, тем меньше композиция.
            /// Если источник атласов (SourceAtlasResolution) = 1, то подчинённые сеты будут делиться на 2
            /// </summary>
            [SerializeField]
            public float PixelSize;

            /// <summary>
            /// Максимальная высота в пикселях для сета, при котором выбирается именно этот сет.
            /// Пример: если для сета HD максимальный размер = 768, содержит указанные атласы, фонты и материалы, но на устройче HD = 768+
            /// то будет выбран сет UD, в котором уже уменьшена графика для данного устройства.
            /// </summary>
            [SerializeField]
            public int MaximumHeight;

            /// <summary>
            /// Подмена шрифтов, если таковая имеется.
            /// </summary>
            [SerializeField]
            public MultiresolutionData.ResolutionData.StringKeyValue[] FontReplacements;

            /// <summary>
            /// Подмена материалов, если таковая имеется.
            /// </summary>
            [SerializeField]
            public MultiresolutionData.ResolutionData.StringKeyValue[] MaterialTextureReplacements;

            /// <summary>
            /// Returns null when this set has no replacement for the name.
            /// </summary>
            public string GetReplacementFontPath(string fontName)
            {
                return MultiresolutionData.ResolutionData.StringKeyValue.FindValue(this.FontReplacements, fontName);
            }

            public string GetReplacementTexturePath(string materialName)
            {
                return MultiresolutionData.ResolutionData.StringKeyValue.FindValue(this.MaterialTextureReplacements, materialName);
            }

            /// <summary>
            /// Удобный класс вместе Dictionary, который можно сериализовать.
            /// </summary>
            [System.Serializable]
            public class StringKeyValue
            {
                [SerializeField]
                public string Key;
                [SerializeField]
                public string Value;

                /// <summary>
                /// Находит значение по ключу
                /// </summary>
                public static string FindValue(MultiresolutionData.ResolutionData.StringKeyValue[] array, string key)
                {
                    // Returns null for a null or empty array or for a key that is not found. Keys
                    // are compared with ordinal, case-sensitive ==, and the first duplicate key
                    // wins.
                    if (array == null || array.Length == 0)
                        return null;
                    int index = System.Array.FindIndex<MultiresolutionData.ResolutionData.StringKeyValue>(array, entry => entry.Key == key);
                    return index != -1 ? array[index].Value : null;
                }
            }
        }

        [System.Serializable]
        public class ManualHeightOverride
        {
            [SerializeField]
            public int ScreenHeight;
            [SerializeField]
            public int ManualHeight;
            /// <summary>
            /// A value of -1 means the entry applies to any width with the given ScreenHeight.
            /// </summary>
            [SerializeField]
            public int ScreenWidth = -1;

            /// <summary>
            /// An exact width and height match wins first, then a height-only entry with
            /// ScreenWidth -1. For a 1136x640 screen, {640, 1136} wins over {640, -1} even if the
            /// wildcard comes earlier in the array. Returns -1 when neither matches.
            /// </summary>
            public static int FindOverrideIndex(MultiresolutionData.ManualHeightOverride[] array, int screenWidth, int screenHeight)
            {
                if (array == null || array.Length == 0)
                    return -1;
                int index = System.Array.FindIndex<MultiresolutionData.ManualHeightOverride>(array, entry =>
                {
                    if (entry.ScreenHeight == screenHeight)
                        return entry.ScreenWidth == screenWidth;
                    return false;
                });
                if (index == -1)
                    index = System.Array.FindIndex<MultiresolutionData.ManualHeightOverride>(array, entry =>
                    {
                        if (entry.ScreenHeight == screenHeight)
                            return entry.ScreenWidth == -1;
                        return false;
                    });
                return index;
            }
        }
    }
}
