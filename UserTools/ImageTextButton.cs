namespace UserTools
{
    using System.Windows.Controls;

    /// 图文按钮
    public class ImageTextButton : Button
    {
    }
}
