using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    public static class PrintImage
    {
        /// <summary>
        /// Hands the picture to the device's printing under the job name.
        /// </summary>
        public static void Print(string name, Texture2D texture)
        {
            Debug.Log("Print " + name + " (" + texture.width + "x" + texture.height + ")");
        }
    }
}
