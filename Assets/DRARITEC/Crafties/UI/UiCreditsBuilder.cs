/*
 * Builds the credits screen from a semicolon-separated file, turning each line into a clone of one
 * of three label templates under the UI root, in file order. The file is read in full through
 * ResourceReader before any label is made.
 */
using System.Collections.Generic;
using System.IO;
using DRARITEC.Unity;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    public class UiCreditsBuilder
    {
        private readonly string _srcFile = "Config/Generated/Credits.csv";

        public void BuildCredits(GameObject uiRoot, GameObject departmentBlock, GameObject nameBlock, GameObject companyNameBlock)
        {
            var reader = new ResourceReader();
            var lines = new List<string>();
            using (TextReader tr = reader.OpenFile(_srcFile))
            {
                string strLine;
                while ((strLine = tr.ReadLine()) != null)
                {
                    lines.Add(strLine);
                }
            }

            foreach (var str in lines)
            {
                // Fields are a localization key, a block type and an optional HTML color; e.g.
                // KEY;Name;#FF0000 makes a red clone of nameBlock showing the localized KEY. Each
                // line needs at least two fields, and types other than Department, Name and
                // CompanyName add nothing.
                var words = str.Split(';');

                if (words[1] == "Department")
                {
                    CreateText(uiRoot, departmentBlock, words);
                }

                if (words[1] == "Name")
                {
                    CreateText(uiRoot, nameBlock, words);
                }

                if (words[1] == "CompanyName")
                {
                    CreateText(uiRoot, companyNameBlock, words);    
                }
            }
        }

        /// <summary>
        /// The template label is edited and then cloned under uiRoot, so each clone keeps its own
        /// text. If the color is missing or fails to parse, it is left at its default value.
        /// </summary>
        private static void CreateText(GameObject uiRoot, GameObject textBlock, string[] text)
        {
            var label = textBlock.GetComponent<UILabel>();
            label.text = string.Empty;
            label.text = Localization.Get(text[0]);
            Color color;
            // TryParseHtmlString accepts forms such as #RRGGBB, #RRGGBBAA or a color name.
            ColorUtility.TryParseHtmlString(text.Length > 2 ? text[2] : string.Empty, out color);
            label.color = color;
            NGUITools.AddChild(uiRoot, textBlock);
        }
    }
}
