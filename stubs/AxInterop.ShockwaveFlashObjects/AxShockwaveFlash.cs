// Stand-in for the Flash player ActiveX wrapper (AxShockwaveFlashObjects.AxShockwaveFlash).
// A plain WinForms control that plays nothing: it keeps the movie and frame the callers set and
// read. With no movie loaded it reports no frames.
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class AxShockwaveFlash : Control
    {
        public string Movie { get; set; }
        public bool Loop { get; set; }
        public bool Menu { get; set; }
        public int FrameNum { get; private set; }
        public int TotalFrames { get; private set; }

        public void Play()
        {
        }

        public void StopPlay()
        {
        }

        public void Stop()
        {
            FrameNum = 0;
        }

        public void GotoFrame(int frameNum)
        {
            FrameNum = frameNum;
        }
    }
}
