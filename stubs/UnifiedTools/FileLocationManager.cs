// Stand-in for the UnifiedTools file-location library, which can't be had here: it gives the folder
// of a location under the root path it is made with. Only the members that ScriptInterface calls.
using System.IO;

namespace UnifiedTools
{
    public enum FileLocationEnum
    {
        Backup
    }

    public class FileLocationManager
    {
        private readonly string _rootPath;

        public FileLocationManager(bool commonData, string rootPath, string language)
        {
            _rootPath = rootPath;
        }

        public string GetPathWithoutCategory(FileLocationEnum location, bool create, bool includeLanguage)
        {
            var path = Path.Combine(_rootPath, location.ToString());
            if (create)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
