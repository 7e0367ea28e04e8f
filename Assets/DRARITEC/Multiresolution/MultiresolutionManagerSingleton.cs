namespace DRARITEC.Multiresolution
{
	/// <summary>
	/// Класс для переключения и расчёта расширений игрового интерфейса на устройстве игрока.
	/// </summary>
	public class MultiresolutionManagerSingleton : MultiresolutionManager
	{
		private static MultiresolutionManagerSingleton _instance;

		/// <summary>
		/// Компонента поддержки расширений экранов
		/// </summary>
		public static MultiresolutionManagerSingleton Instance
		{
			get
			{
				// Created lazily as a plain object. Init must still be called with loaded data
				// before SetupCurrentResolution does anything.
				if (_instance == null)
					_instance = new MultiresolutionManagerSingleton();
				return _instance;
			}
		}
	}
}
