/*
 * What the app needs of every scoreboard: opacity and screenshot-update requests.
 */
using System;

namespace FourteenOneEngine
{
    public interface IScoreboard
    {
        void SetOpacity(int opacity);
        event Action ScreenshotUpdateRequested;
    }
}
