/*
 * Turns a page name into a file URL for the bundled HTML in the device language. GeneratePath
 * builds the local path, and the public getters convert it into a file URI with Uri.AbsoluteUri.
 */
using System.IO;
using UnityEngine;
using Application = UnityEngine.Application;

namespace EvvoRo {
    /// <summary>
    /// Resolves bundled pages at StreamingAssets/EvvoRo/&lt;page&gt;/&lt;lang&gt;.html and
    /// returns them as file URLs.
    /// </summary>
    internal class LocalHtmlResourceProvider {
        private const string _resourceFolderName = "EvvoRo";

        private readonly string _root;

        public LocalHtmlResourceProvider() {
            _root = Application.streamingAssetsPath.CombinePathWith(_resourceFolderName);
        }

        public string GetUserAgreementUrl() {
            var path = "UserAgreement";
            var uri = new System.Uri(GeneratePath(path));
            return uri.AbsoluteUri;
        }

        public string GetPrivacyPolicyUrl() {
            var path = "PrivacyPolicy";
            var uri = new System.Uri(GeneratePath(path));
            return uri.AbsoluteUri;
        }

        private string LocalizedResourseName {
            get {
                // English, Russian and Spanish have their own file; every other language falls
                // back to en.html.
                switch (Application.systemLanguage) {
                case SystemLanguage.English:
                        return "en.html";
                    case SystemLanguage.Russian:
                        return "ru.html";
                    case SystemLanguage.Spanish:        
                        return "es.html";
                    default:
                        return "en.html";
                }
            }
        }


        private string GeneratePath(string folderName) {
            var path = string.Empty;
  
            // On Android the streaming assets sit inside the APK and cannot be opened as plain
            // files, so the page is read through WWW and copied to persistentDataPath.
            if (Application.platform == RuntimePlatform.Android) {

                var sourcePath = _root.CombinePathWith(folderName).CombinePathWith(LocalizedResourseName);
                WWW file = new WWW(sourcePath);

                // Busy-waits on the calling thread until the read finishes.
                while (!file.isDone) {}
                var copyPath = Application.persistentDataPath.CombinePathWith(folderName).CombinePathWith(LocalizedResourseName);
        
                FileInfo fileInfo = new FileInfo(copyPath);
                // Creates the page folder under persistent storage; the copy is rewritten on every
                // call.
                if (fileInfo.Directory != null)
                    fileInfo.Directory.Create();
                File.WriteAllBytes(copyPath, file.bytes);
                file.Dispose();
                path = copyPath;
            } else
                path = _root.CombinePathWith(folderName).CombinePathWith(LocalizedResourseName);

            return path;
        }
    }
}
