using UnityDI;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Builds object manipulators with their dependencies from the container.
    /// </summary>
    public class ObjectManipulatorFactory
    {
        private readonly Container _container;

        public ObjectManipulatorFactory(Container container)
        {
            _container = container;
        }

        public ObjectManipulator Create()
        {
            return _container.Resolve<ObjectManipulator>();
        }
    }
}
