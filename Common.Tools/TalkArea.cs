using System.Drawing;
using System.Windows.Forms;

namespace Common.Tools
{
    /// <summary>
    /// 视频对讲画面区域：放进WindowsFormsHost，其窗口句柄交给视频SDK绘制本地/远端画面
    /// </summary>
    public class TalkArea : Panel
    {
        public TalkArea()
        {
            // The black fill shows wherever the SDK has not drawn video yet.
            this.BackColor = Color.Black;
            this.Dock = DockStyle.Fill;
        }
    }
}
