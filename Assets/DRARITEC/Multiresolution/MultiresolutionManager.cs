using DRARITEC.Generic;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRARITEC.Multiresolution;
using UnityEngine;

namespace DRARITEC.Multiresolution
{
	/// <summary>
	/// Класс для переключения и расчёта расширений игрового интерфейса на устройстве игрока.
	/// </summary>
	public class MultiresolutionManager : IMultiresolutionManager
	{

		private const string EditorResolutionNameKey = "MultiresolutionEditorResolutionName";
		private int _fixedHeight;
		private MultiresolutionData _data;
		private MultiresolutionData.ResolutionData _currentResolution;

		/// <summary>
		/// Высота интерфейса для UIRoot, рассчитанная по ручным настройкам для текущего экрана.
		/// </summary>
		public int FixedHeight
		{
			// The value is cached only when it is positive. If the chosen ManualHeight is 0, it is
			// recomputed on every access.
			get
			{
				return (_fixedHeight > 0) ? (_fixedHeight) : (_fixedHeight = this.GetFixedHeight());
			}
		}

		/// <summary>
		/// Имена доступных расширений мультирезолюции. Если ничего не загружено, возвращается пустой список.
		/// </summary>
		public IEnumerable<string> AvailableResolutions
		{
			get
			{
				if (_data != null && _data.Resolutions != null)
					return _data.Resolutions.Select(entry => entry.Name);
				else
					return new string[0];
			}
		}

		/// <summary>
		/// Returns null rather than an empty list, unlike AvailableResolutions.
		/// </summary>
		public IEnumerable<MultiresolutionData.ResolutionData> AvailableResolutionData
		{
			get
			{
				if (_data != null && _data.Resolutions != null)
					return _data.Resolutions;
				else
					return null;
			}
		}

		/// <summary>
		/// Текущее расширение мультирезолюции. Если ничего не загружено или расширения не существует, возвращается null. (аналог CurrentResolutionData.Name)
		/// </summary>
		public string CurrentResolution
		{
			get
			{
				return (_currentResolution != null) ? _currentResolution.Name : null;
			}
		}

		/// <summary>
		/// Текущее расширение мультирезолюции. Если ничего не загружено или расширения не существует, возвращается null.
		/// </summary>
		public MultiresolutionData.ResolutionData CurrentResolutionData
		{
			get
			{
				return _currentResolution;
			}
		}

		public int CurrentManualHeightOverideIndex
		{
			get
			{
				// Returns -1 before Init or when no override matches. FindOverrideIndex also
				// accepts a null override array.
				if (_data != null && _data.Resolutions != null)
				{
					//текущий размер экрана
					DraritecTuple<int, int> screenSize = MultiresolutionManager.GetScreenSize();
					return MultiresolutionData.ManualHeightOverride.FindOverrideIndex(this._data.ManualHeightOverrides, screenSize.First, screenSize.Second);
				}

				return -1;
			}
		}

		/// <summary>
		/// Подготовка к работе
		/// </summary>
		/// <param name="data">Загрузка сета расширений</param>
		public void Init(MultiresolutionData data)
		{
			_data = data;
			// Clearing the current set makes the next SetupCurrentResolution switch assets even
			// when force is false.
			_currentResolution = null;
		}

		/// <summary>
		/// Установить текущую мультирезолюцию.
		/// </summary>
		/// <param name="force">Обновляет состояние даже если нужная мультирезолюция уже стоит (например если были залоадены какие то  ассеты).</param>
		public bool SetupCurrentResolution(bool force = false)
		{
			// Returns false when no data is loaded or when the chosen name is not in Resolutions.
			// Assets are reloaded only when the set changes or force is true, but UIRoot scaling
			// is refreshed on every successful call.
			if (_data != null && _data.Resolutions != null)
			{
				string newResolutionName = this.DetermineBestResolution();
				MultiresolutionData.ResolutionData resolution = System.Array.Find<MultiresolutionData.ResolutionData>(this._data.Resolutions, entry => entry.Name == newResolutionName);
				if (resolution != null)
				{
					if (resolution != this._currentResolution || force)
					{
						this._currentResolution = resolution;
						this.UpdateLoadedObjects();
					}
				}
				else
				{
					Debug.LogWarning("Can't switch resolution to \"" + newResolutionName + "\". Unknown resolution.");
					return false;
				}
				this.UpdateAllScalingParams();
			}
			else
				return false;
			return true;
		}

		/// <summary>
		/// Обновить коэффициенты масштабирования UIRoot в объекте.
		/// </summary>
		public void UpdateObject(GameObject go)
		{
			// Only the first UIRoot found among the children is updated. SetupCurrentResolution
			// must have run first.
			if (this._currentResolution != null)
			{
				UIRoot componentInChildren = go.GetComponentInChildren<UIRoot>();
				if (componentInChildren != null)
					this.UpdateScalingParams(new UIRoot[1] { componentInChildren });
			}
			else
				Debug.LogError("Current resolution has not been set!");
		}

		/// <summary>
		/// Получить размер экрана
		/// </summary>
		public static DraritecTuple<int, int> GetScreenSize()
		{
			return DraritecTuple.New<int, int>(UnityEngine.Screen.width, UnityEngine.Screen.height);
		}

		/// <summary>
		/// Определяет подходящее расширение по высоте экрана
		/// </summary>
		private string DetermineBestResolution()
		{
			// Only the screen height counts. The first set in array order whose MaximumHeight is
			// at least that height is chosen, and if none qualifies, the last set is used. With
			// SD=768 and HD=1536, a height of 640 picks SD, while 1080 and 2048 both pick HD.
			// Returns null when Resolutions is empty.
			DraritecTuple<int, int> screenSize = MultiresolutionManager.GetScreenSize();
			int screenHeight = screenSize.Second;
			string resolutionName = null;
			if (_data != null && _data.Resolutions != null)
			{
				foreach (MultiresolutionData.ResolutionData resolution in this._data.Resolutions)
				{
					resolutionName = resolution.Name;
					if (screenHeight <= resolution.MaximumHeight)
						break;
				}
			}
			return resolutionName;
		}

		/// <summary>
		/// Обновление уже загруженных элементов
		/// </summary>
		private void UpdateLoadedObjects()
		{
			if (this._currentResolution == null)
				return;
			SwitchAtlases();
			SwitchFonts();
			SwitchMaterials();
		}

		/// <summary>
		/// Произвести расчёт штатного экрана при старте игры, в зависимости от ограниечние выставленных вручную
		/// </summary>
		private int GetFixedHeight()
		{
			// Falls back to the first override's ManualHeight when nothing matches. Requires Init
			// with data and at least one ManualHeightOverrides entry, otherwise this throws.
			DraritecTuple<int, int> screenSize = MultiresolutionManager.GetScreenSize();
			int overrideIndex = MultiresolutionData.ManualHeightOverride.FindOverrideIndex(this._data.ManualHeightOverrides, screenSize.First, screenSize.Second);
			if (overrideIndex != -1)
				return this._data.ManualHeightOverrides[overrideIndex].ManualHeight;
			else
				return this._data.ManualHeightOverrides[0].ManualHeight;
		}

		/// <summary>
		/// Динамическая замена атласов
		/// </summary>
		private void SwitchAtlases()
		{
			// FindObjectsOfTypeAll also returns loaded assets that are not in the scene, so
			// atlases on prefabs are updated as well.
			UIAtlas[] atlases = Resources.FindObjectsOfTypeAll(typeof(UIAtlas)) as UIAtlas[];
			foreach (UIAtlas atlas in atlases)
				atlas.ForceUpdateMultiresolution();
		}

		/// <summary>
		/// Динамическая замена шрифтов
		/// </summary>
		private void SwitchFonts()
		{
			UIFont[] loadedFonts = Resources.FindObjectsOfTypeAll(typeof(UIFont)) as UIFont[];
			foreach (string referenceFontName in this._data.ReferenceFonts)
			{
				UIFont referenceFont = System.Array.Find<UIFont>(loadedFonts, entry => entry.name == referenceFontName);
				// Reference fonts that are not currently loaded are skipped.
				if (!referenceFont)
					continue;
				
				string replacementFontPath = _currentResolution.GetReplacementFontPath(referenceFontName);
				string fileName = Path.GetFileName(replacementFontPath);
				// Fonts are compared by file name only. If the current replacement already has the
				// target name, the load is skipped.
				if (referenceFont.replacement && referenceFont.replacement.name == fileName)
					continue;
				
				GameObject gameObject = Resources.Load(replacementFontPath, typeof(GameObject)) as GameObject;
				UIFont uifont = gameObject ? gameObject.GetComponent<UIFont>() : null;
				if (uifont)
					referenceFont.replacement = uifont;
				else
					Debug.LogError(string.Format("Can't load replacement font for \"{0}\": {1}", referenceFontName, replacementFontPath));
			}
		}

		/// <summary>
		/// Динамическая замена текстур у материалов
		/// </summary>
		private void SwitchMaterials()
		{
			Material[] loadedMaterials = Resources.FindObjectsOfTypeAll(typeof(Material)) as Material[];
			foreach (string referenceMaterialName in this._data.ReferenceMaterials)
			{
				// Renderer-owned copies of a material carry the " (Instance)" suffix, so both
				// shared and per-renderer copies are retargeted.
				string referenceMaterialInstanceName = referenceMaterialName + " (Instance)";
				Material[] referenceMaterials = System.Array.FindAll<Material>(loadedMaterials, entry =>
				{
					if (!(entry.name == referenceMaterialName))
						return entry.name == referenceMaterialInstanceName;
					else
						return true;
				});
				foreach (Material referenceMaterial in referenceMaterials)
				{
					string materialTexturePath = this._currentResolution.GetReplacementTexturePath(referenceMaterialName);
					string fileName = Path.GetFileName(materialTexturePath);
					// Skips the load when the main texture already has the target file name.
					if (referenceMaterial.mainTexture && referenceMaterial.mainTexture.name == fileName)
						continue;
					Texture texture = Resources.Load(materialTexturePath, typeof(Texture)) as Texture;
					if (texture)
						referenceMaterial.mainTexture = texture;
					else
						Debug.LogError(string.Format("Can't load replacement texture for material \"{0}\": {1}", referenceMaterialName, materialTexturePath));
				}
			}
		}

		/// <summary>
		/// Обновить коэффициенты для масштабирования визуальных элементов
		/// </summary>
		private void UpdateAllScalingParams()
		{
			// FindObjectsOfType returns only active scene objects, so inactive roots keep their
			// old scaling.
			this.UpdateScalingParams(Object.FindObjectsOfType(typeof(UIRoot)) as UIRoot[]);
		}

		/// <summary>
		/// Обновить коэффициенты для масштабирования визуальных элементов
		/// </summary>
		private void UpdateScalingParams(params UIRoot[] roots)
		{
			// Recomputed on every call so that screen size changes are picked up. Roots are forced
			// to Constrained scaling with this height.
			this._fixedHeight = this.GetFixedHeight();
			foreach (UIRoot root in roots)
			{
				root.scalingStyle = UIRoot.Scaling.Constrained;
				root.manualHeight = this._fixedHeight;
			}
		}

		/// <summary>
		/// Выровнять все
		/// </summary>
		private void MakeAllPixelPerfect()
		{
			UIRoot[] roots = Object.FindObjectsOfType(typeof(UIRoot)) as UIRoot[];
			foreach (UIRoot uiRoot in roots)
				NGUITools.MakePixelPerfect(uiRoot.transform);
		}
	}
}
