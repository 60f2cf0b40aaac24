namespace ZenveRex
{
    public partial class W400PrintPreviewWindow : System.Windows.Window
    {
    }
}
