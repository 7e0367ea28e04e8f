/*
 * Counts frame time while not paused and the name list is not empty. Once the count reaches
 * _interval, it is reset and the injected spawner places a random one of the names at this
 * object's position. OnGeneratedCallback listeners get the spawned object when there is one, and
 * pausing keeps the time counted so far.
 */
using System;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Spawn;
using DRARITEC.Crafties.State;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Generators
{
    /// <summary>
    /// Spawns one of _objects at its position every _interval seconds while not Paused.
    /// </summary>
    public class Generator : InteractiveObjectController
    {
        [SerializeField]
        private string[] _objects = new string[0];

        [SerializeField]
        private float _interval = 5f;

        [SerializeField]
        private bool _paused;

        private float _time;

        [Dependency]
        public MovableObjectSpawner Spawner { private get; set; }

        public event Action<MovableObject> OnGeneratedCallback;

        public bool Paused
        {
            get { return _paused; }
            set { _paused = value; }
        }

        private void Update()
        {
            if (_paused || _objects.Length == 0)
            {
                return;
            }

            _time += Time.deltaTime;
            if (_time < _interval)
            {
                return;
            }

            // Resetting to zero drops any overshoot: with _interval 5 and a frame ending at 5.2
            // seconds, the next spawn needs another full 5 seconds.
            _time = 0;
            var generated = Spawner.SpawnRandom(_objects, transform.position);
            if (generated != null && OnGeneratedCallback != null)
            {
                OnGeneratedCallback(generated);
            }
        }
    }
}
