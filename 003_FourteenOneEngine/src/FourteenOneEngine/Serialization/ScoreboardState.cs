/*
 * Holds a scoreboard window's saved settings and uses custom ISerializable logic so the serialized
 * data can omit the Opacity entry. GetObjectData always writes all nine named values. The
 * deserialization constructor first scans the entries for "Opacity" and uses
 * ScoreboardViewModel.DEFAULT_OPACITY when it is absent. It then reads the other eight names
 * unconditionally.
 */
using System;
using System.Windows;
using System.Security.Permissions;
using System.Security;
using System.Security.Policy;
using System.Runtime.Serialization;

namespace FourteenOneEngine.Serialization
{
    [Serializable]
    public class ScoreboardState : ISerializable
    {
        public string Identifier { get; set; }
        public string ThemeName { get; set; }
        public int Opacity { get; set; }
        public bool DoSaveScreenshot { get; set; }
        public string ScreenshotFilePath { get; set; }
        public double Top { get; set; }
        public double Left { get; set; }
        public double? Width { get; set; }
        public double? Height { get; set; }

        public ScoreboardState()
        {
        }

        public ScoreboardState(SerializationInfo info, StreamingContext context)
        {
            // SerializationInfo.GetValue throws SerializationException for a name that is not
            // present, so the constructor looks for the entry first.
            bool isOpacityPresent = false;
            var sinfo = info.GetEnumerator();
            while (sinfo.MoveNext()) {
                if (sinfo.Current.Name == "Opacity") {
                    isOpacityPresent = true;
                    break;
                }
            }
            // These names have no fallback, so data missing any of them makes deserialization
            // throw.
            Identifier = (string)info.GetValue("Identifier", typeof(string));
            ThemeName = (string)info.GetValue("ThemeName", typeof(string));
            // For example, data written without an "Opacity" entry loads with DEFAULT_OPACITY
            // instead of failing.
            Opacity = isOpacityPresent ? (int)info.GetValue("Opacity", typeof(int)) : ScoreboardViewModel.DEFAULT_OPACITY;
            DoSaveScreenshot = (bool)info.GetValue("DoSaveScreenshot", typeof(bool));
            ScreenshotFilePath = (string)info.GetValue("ScreenshotFilePath", typeof(string));
            Top = (double)info.GetValue("Top", typeof(double));
            Left = (double)info.GetValue("Left", typeof(double));
            // Width and Height are stored as nullable doubles, so a null written by GetObjectData
            // reads back as null.
            Width = (double?)info.GetValue("Width", typeof(double?));
            Height = (double?)info.GetValue("Height", typeof(double?));
        }

        /// <summary>
        /// The names written here must match the keys the constructor reads, or saved boards will
        /// not load.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Identifier", Identifier);
            info.AddValue("ThemeName", ThemeName);
            info.AddValue("Opacity", Opacity);
            info.AddValue("DoSaveScreenshot", DoSaveScreenshot);
            info.AddValue("ScreenshotFilePath", ScreenshotFilePath);
            info.AddValue("Top", Top);
            info.AddValue("Left", Left);
            info.AddValue("Width", Width);
            info.AddValue("Height", Height);
        }
    }
}
