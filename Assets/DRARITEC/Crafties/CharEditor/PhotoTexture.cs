/*
 * Shows a live webcam feed on the attached UITexture. Start opens the first back-facing camera, or
 * the first device if none is back-facing, and Update corrects mirroring and rotation every frame
 * until the feed is stopped. Stop copies the current frame into a Texture2D, shows it, optionally
 * saves it, and releases the webcam texture. OnDestroy releases whichever of the live feed or the
 * frozen copy remains, and nothing starts when no camera device exists.
 */
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    [RequireComponent(typeof(UITexture))]
    class PhotoTexture : MonoBehaviour
    {
        WebCamTexture _texture;
        Texture2D _frozenTexture;
        Quaternion _baseRotation;
        [SerializeField]
        private int _width = 256;
        [SerializeField]
        private int _height = 256;
        private bool _stopped;
        
        public Texture Texture
        {
            get { return _texture; }
        }

        public string CameraName { get; private set; }

        public static bool CanBeActivated()
        {
            // An empty device list means no camera is available.
            return WebCamTexture.devices.Length > 0;
        }

        public void OnDestroy()
        {
            // Already stopped by Stop, so only the frozen frame it made is left to release.
            if(_texture == null)
            {
                if (_frozenTexture != null)
                    UnityEngine.Object.Destroy(_frozenTexture);
                return;
            }
            // The feed is still running here, so it is stopped and released and the UITexture
            // stops referencing it.
            _texture.Stop();
            UnityEngine.Object.DestroyObject(_texture);
            _stopped = true;
            _texture = null;
            gameObject.GetComponent<UITexture>().mainTexture = null;
        }

        public void Stop(bool save = false)
        {
            if (_texture != null)
            {
                //create new texture
                Texture2D texture = new Texture2D(_texture.width, _texture.height);
                // Kept so OnDestroy can release the copy later.
                _frozenTexture = texture;
                texture.SetPixels(_texture.GetPixels());
                texture.Apply();
                gameObject.GetComponent<UITexture>().mainTexture = texture;
                //after fliping, there will be rest horizontal or vertical flip, lets fix it
                transform.localScale = Vector3.one;
                _texture.Stop();
                if (save)
                {
                    TextureUtils.SaveToGallery(texture, "texture", "Save image");
                }
                UnityEngine.Object.Destroy(_texture);
                _texture = null;
                _stopped = true;
            }
        }

        public void Start()
        {
            if (!CanBeActivated())
            {
                return;
            }

            WebCamDevice device = SelectCameraDevice();
            // _width and _height are only requested; the device may deliver another size, which is
            // why Stop reads the texture's actual width and height.
            _texture = new WebCamTexture(device.name, _width, _height);
            // Captured once, so Update composes the camera angle onto the original rotation
            // instead of accumulating it each frame.
            _baseRotation = transform.rotation;
            GetComponent<UITexture>().mainTexture = _texture;
            _texture.Play();
            CameraName = device.name;
        }

        public void Update()
        {
            if(_stopped)
                return;
            if (_texture == null)
            {
                return;
            }
            // this flips webcam video vertically when video is flipped vertically
            float flipYScale = _texture.videoVerticallyMirrored ? -1f : 1f;
            // For example, a vertically mirrored feed gives a scale of (1, -1, 0), which flips the
            // image back.
            this.transform.localScale = new Vector3(1f, flipYScale, 0f);
            // A videoRotationAngle of 90 turns the image 90 degrees about Z relative to the base
            // rotation.
            transform.rotation = _baseRotation * Quaternion.AngleAxis(_texture.videoRotationAngle, Vector3.forward);
        }

        WebCamDevice SelectCameraDevice()
        {
            var devices = WebCamTexture.devices;
            foreach (WebCamDevice d in devices)
            {
                if (!d.isFrontFacing)
                {
                    return d;
                }
            }
            // Reached only when every device is front-facing; callers check CanBeActivated first,
            // so the array is not empty.
            return WebCamTexture.devices[0];
        }
    }
}
