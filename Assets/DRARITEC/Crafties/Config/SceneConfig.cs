/*
 * Holds the scene's bounds rectangle and an inspector-filled list linking scene objects to guid
 * strings, with lookups in both directions.
 */
namespace DRARITEC.Crafties.Config
{
    using System;
    using System.Collections.Generic;
    using DRARITEC.Crafties.Audio;
    using UnityDI.SceneObjectBinding;
    using System.Linq;
    using UnityEngine;

    public class SceneConfig : MonoBehaviour {
        public Rect Bounds { get { return _bounds; } }

        /// <summary>
        /// Rect(x, y, width, height), so the default spans x from -2 to 2 and y from 1 to 3.
        /// </summary>
        [SerializeField] private Rect _bounds = new Rect(-2, 1, 4, 2);
        [SerializeField] private List<GameObject2Guid> _sceneObject2Guid = new List<GameObject2Guid>();

        [Serializable]
        public class GameObject2Guid {
            public SceneObject sceneObject;
            public string guid;
        }

        /// <summary>
        /// Linear search that returns the first matching entry's guid, or null when the object is
        /// not listed.
        /// </summary>
        public string GetGuidForGameObject(SceneObject sceneObject) {
            foreach (GameObject2Guid kv in _sceneObject2Guid) {
                if (kv.sceneObject == sceneObject)
                    return kv.guid;
            }

            return null;
        }

        /// <summary>
        /// A null guid matches any entry whose guid is also null.
        /// </summary>
        public bool IsGuidExist(string guid) {
            return _sceneObject2Guid.Any(kv => kv.guid == guid);
        }

        #region editor utils
        /// <summary>
        /// When the object is selected in the editor, draws the bounds as four yellow lines at the
        /// object's z.
        /// </summary>
        public void OnDrawGizmosSelected()
        {
            float z = gameObject.transform.position.z;

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(new Vector3(_bounds.xMin, _bounds.yMin, z), new Vector3(_bounds.xMax, _bounds.yMin, z));
            Gizmos.DrawLine(new Vector3(_bounds.xMax, _bounds.yMin, z), new Vector3(_bounds.xMax, _bounds.yMax, z));
            Gizmos.DrawLine(new Vector3(_bounds.xMin, _bounds.yMin, z), new Vector3(_bounds.xMin, _bounds.yMax, z));
            Gizmos.DrawLine(new Vector3(_bounds.xMin, _bounds.yMax, z), new Vector3(_bounds.xMax, _bounds.yMax, z));
        }
        #endregion
    }
}
