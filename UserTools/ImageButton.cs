namespace UserTools
{
    using System.Windows.Controls;

    /// 图片按钮
    public class ImageButton : Button
    {
    }
}
