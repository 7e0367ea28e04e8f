/*
 * Every frame, sizes the attached UITexture to its texture's pixel dimensions, then scales the
 * object uniformly so it fits inside the _back widget and keeps its aspect ratio.
 */
using UnityEngine;

namespace DRARITEC.Bears.Banner
{
    [RequireComponent(typeof (UITexture))]
    public class FitTexture : MonoBehaviour
    {
        private UITexture _texture;
        [SerializeField] private UITexture _back;

        public void Awake()
        {
            _texture = GetComponent<UITexture>();
        }

        public void Update()
        {
            Texture texture = _texture.mainTexture;
            if (texture != null)
            {
                _texture.width = texture.width;
                _texture.height = texture.height;

                var scaleMult = _back.width/(float) _texture.width;
                float scaleMultY = _back.height/(float) _texture.height;
                // The smaller ratio wins so that both sides fit. For example, back 400x300 and
                // texture 800x400 give ratios 0.5 and 0.75, so the scale is 0.5.
                if (scaleMult < scaleMultY)
                {
                    transform.localScale = new Vector3(scaleMult, scaleMult, scaleMult);
                }
                else
                {
                    transform.localScale = new Vector3(scaleMultY, scaleMultY, scaleMultY);
                }
            }
        }
    }
}
