/*
 * Chooses screenshot file names for scoreboards so that two boards don't end up writing to the
 * same file.
 */
using System.IO;
using System.Linq;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        public string ChooseDefaultScreenshotFilename(ScoreboardViewModel sbvm)
        {
            // With no descriptor selected there is no default name, so an empty string is
            // returned.
            if (sbvm.SelectedDescriptor == null) return string.Empty;
            var defaultName = sbvm.SelectedDescriptor.DefaultFilename;
            if (ScoreboardVms.Any(sb => !string.IsNullOrEmpty(sb.ScreenshotFilePath) && new FileInfo(sb.ScreenshotFilePath).Name == defaultName + ".png"))
            {
                // When the default name is already in use, suffixes are tried from 1 upward. For
                // example, if Live.png and Live1.png are both in use, the method returns Live2.
                // The result carries no extension.
                var suffix = 1;
                while (ScoreboardVms.Any(sb => !string.IsNullOrEmpty(sb.ScreenshotFilePath) && new FileInfo(sb.ScreenshotFilePath).Name == defaultName + suffix.ToString() + ".png")) suffix++;
                return defaultName + suffix.ToString();
            }
            else return defaultName;
        }
        public bool IsScreenshotFilepathAlreadyUsed(ScoreboardViewModel sbvm, string tentativeFilename)
        {
            // Compares whole path strings exactly and skips sbvm itself, so a board never
            // conflicts with its own current path.
            if (ScoreboardVms.Any(sb => sb != sbvm && !string.IsNullOrEmpty(sb.ScreenshotFilePath) && sb.ScreenshotFilePath == tentativeFilename)) return true;
            else return false;
        }
    }
}
