/*
 * Fills its UILabel from the Version text asset in Resources: the text gets a trailing line break,
 * loses each "Version: " prefix and goes into the SETTINGS_VERSION format; without the asset the
 * label is left unchanged.
 */
using System.Text;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    [RequireComponent(typeof(UILabel))]
    internal class VersionLabel : MonoBehaviour
    {
        public void Start()
        {
            var versionAsset = Resources.Load<TextAsset>("Version");
            if (versionAsset != null)
            {
                var versionText = new StringBuilder(versionAsset.text).AppendLine();
                GetComponent<UILabel>().text = Localization.Format("SETTINGS_VERSION", versionText.ToString().Replace("Version: ", string.Empty));
            }
        }
    }
}
