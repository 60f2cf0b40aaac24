namespace ZenveRex
{
    public partial class HydrantInputFormV01PrintPreviewWindow : System.Windows.Window
    {
    }
}
